/*
 * Shows one PlayFab friend as a list row. Init binds the friend and fills the view at once, or
 * after the friend's OnLoaded event fires. The panel then follows the friend's events for online
 * state, lobby, race invites, friend requests and removal. Grow and shrink animations run as
 * global coroutines that scale the row and its LayoutElement minHeight together, so the layout
 * reflows while they play. OnDestroy detaches every handler the panel attaches to the friend.
 */
using System;
using System.Collections;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.UI;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.Windows.Friends
{
    public class FriendPanel : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of each grow or shrink animation.
        /// </summary>
        private const float ANIMATION_TIME = 0.5f;
        
        [SerializeField]
        private Text friendName;
        [SerializeField]
        private Text id;
        [SerializeField]
        private Transform hatTransform;
        [SerializeField]
        private Image head;
        [SerializeField]
        private Image jaw;
        [SerializeField]
        private HidingButton removeButton;
        [SerializeField]
        private GameObject inviteToRaceButton;
        [SerializeField]
        private GameObject inviteToRaceIcon;
        [SerializeField]
        private GameObject waitInviteToRaceIcon;
        
        [SerializeField]
        private GameObject kickIcon;
        [SerializeField]
        private GameObject addToFriendsButton;
        [SerializeField]
        private GameObject sendGiftButton;
        [SerializeField]
        private Image avatar;
        [SerializeField]
        private GameObject onlineText;
        [SerializeField]
        private GameObject offlineText;

        /// <summary>
        /// The full row height, read in Init; the animations scale minHeight from and back to it.
        /// </summary>
        private float startSize;
        private LayoutElement layoutElement;

        private ScrollRectEnsureVisible scrollRectEnsureVisible;

        public bool IsOnline => friend.Online;

        public PlayFabFriend friend { get; private set; }
        
        /// <summary>
        /// Raised from SwichOnline with this panel, before the online and offline labels are
        /// switched.
        /// </summary>
        public event Action<FriendPanel> OnOnlineStateChanged; 
        public void ShowRemoveButton()
        {
            removeButton.Show();
        }

        /// <summary>
        /// Must run before any other member, since friend, layoutElement and startSize are all set here. An
        /// unloaded friend keeps the panel hidden until its OnLoaded event fires.
        /// </summary>
        public void Init(PlayFabFriend friend, ScrollRectEnsureVisible scrollRectEnsureVisible = null, bool showStartAnimation = false)
        {
            this.friend = friend;
            this.scrollRectEnsureVisible = scrollRectEnsureVisible;
            
            // Removing the friend plays the shrink animation and then destroys this panel.
            friend.OnRemoved += DestroyPanel;

            if (friend.Loaded)
            {
                UpdateView();
            }
            else 
            {
                gameObject.SetActive(false);
                
                friend.OnLoaded += UpdateView;
            }

            // Read after the UpdateView branch, so layoutElement and startSize are only set once the first
            // view update is done.
            layoutElement = GetComponent<LayoutElement>();
            startSize = layoutElement.minHeight;
            
            if (showStartAnimation)
            {
                // Started on the Coroutiner, so it keeps running even while this panel is inactive
                // waiting for its friend to load.
                Coroutiner.StartGlobalCoroutine(IncreasePanel(ANIMATION_TIME));
            }
        }

        private void DestroyPanel()
        {
            // Destroy is the animation's callback, so if no Coroutiner instance exists, nothing
            // runs and the panel stays.
            Coroutiner.StartGlobalCoroutine(ReductPanel(ANIMATION_TIME, () => Destroy(gameObject)));
        }
        
        /// <summary>
        /// Scales the panel and its layout height from full size towards zero over time seconds. At
        /// t = 0.25 of 0.5, progress is 0.5, so scale is 0.5 and minHeight is half of startSize.
        /// </summary>
        private IEnumerator ReductPanel(float time, Action callback)
        {
            float t = 0;
            
            while (t < time)
            {
                var progress = t / time;
                
                transform.localScale = new Vector3(1 - progress, 1 - progress ,1 - progress);

                layoutElement.minHeight = startSize * (1 - progress);
                
                // Time is added after the values are applied, so the first frame shows full size
                // and progress never reaches 1 before the callback runs.
                t += Time.deltaTime;

                yield return null;
            }
            
            callback?.Invoke();
        }
        
        /// <summary>
        /// Mirrors ReductPanel, going from zero up to full size; with time 0.5 at t = 0.125, the
        /// row is at a quarter of its scale and a quarter of startSize.
        /// </summary>
        private IEnumerator IncreasePanel(float time)
        {
            float t = 0;
            
            while (t < time)
            {
                var progress = t / time;
                
                transform.localScale = new Vector3(progress, progress , progress);

                layoutElement.minHeight = startSize * progress;

                t += Time.deltaTime;
                
                yield return null;
            }
            
            // Snaps to the exact full size, because the loop stops before progress reaches 1.
            transform.localScale = new Vector3(1, 1 , 1);
            layoutElement.minHeight = startSize;
        }

        /// <summary>
        /// The row moves to siblingIndex only after it has shrunk to nothing, and then it grows
        /// back, so a reorder takes two ANIMATION_TIME periods, about one second.
        /// </summary>
        public void SetSiblingIndex(int siblingIndex)
        {
            Coroutiner.StartGlobalCoroutine(ReductPanel(ANIMATION_TIME, () =>
            {
                transform.SetSiblingIndex(siblingIndex);
                
                Coroutiner.StartGlobalCoroutine(IncreasePanel(ANIMATION_TIME));
            }));
        }

        /// <summary>
        /// Called from Init when the friend is already loaded, otherwise from OnLoaded. It redraws
        /// everything and activates the panel last.
        /// </summary>
        private void UpdateView()
        {
            friendName.text = friend.DisplayName;
            id.text = "id: " + friend.ID;

            onlineText.SetActive(IsOnline);
            offlineText.SetActive(!IsOnline);

            // Removed first, so each UpdateView call (OnLoaded may call it again) keeps one handler,
            // which OnDestroy removes.
            friend.OnOnlineStateChanged -= SwichOnline;
            friend.OnOnlineStateChanged += SwichOnline;
            
            // Costume Head, Jaw and Color are indices into the shared ZombieSkin arrays, so each
            // must be in range.
            head.sprite = GameGlobalMonoBehaviour<ZombieSkin>.Instance.Heads[friend.Costume.Head];
            jaw.sprite = GameGlobalMonoBehaviour<ZombieSkin>.Instance.Jaws[friend.Costume.Jaw];

            Color color = GameGlobalMonoBehaviour<ZombieSkin>.Instance.Colors[friend.Costume.Color];
            head.color = color;
            jaw.color = color;
            
            // Without an avatar texture, the image keeps its current sprite. The new sprite covers
            // the whole texture and is pivoted at its bottom-left corner.
            if (friend.fbAvatar != null)
            {
                var spriteTexture = Sprite.Create(friend.fbAvatar, 
                    new Rect(0, 0, friend.fbAvatar.width, friend.fbAvatar.height), Vector2.zero);
                
                avatar.sprite = spriteTexture;
            }
            
            
            InitButtons();
            
            gameObject.SetActive(true);
        }

        private void SwichOnline(bool isOnline)
        {
            OnOnlineStateChanged?.Invoke(this);
            
            onlineText.SetActive(isOnline);
            offlineText.SetActive(!isOnline);
        }

        /// <summary>
        /// Someone in PlayFabFriendsList gets the race invite button. Anyone else whose id differs
        /// from PlayFabManager's PlayFabId gets the add-to-friends button, which is interactable
        /// only while InvitedToFriend is false.
        /// </summary>
        private void InitButtons()
        {
            bool add = false;
            bool send = false;
            bool ready = false;
            bool isInviteToRace = false;
            
            if(GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.Friends.Find(x => x.PlayFabId == friend.PlayFabId) != null)
                isInviteToRace = true;
            else
            {
                if(GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId != friend.PlayFabId)
                {
                    add = true;
            
                    if (!friend.InvitedToFriend)
                        ready = true;
                }
            }

            inviteToRaceButton.SetActive(isInviteToRace);
            if (isInviteToRace)
            {
                // Re-entered through OnAddingToFriendStateUpdate, so each handler is removed
                // before it is added.
                friend.OnRaceInviteRestore -= RaceInviteButtorRestore;
                friend.OnRaceInviteRestore += RaceInviteButtorRestore;
                friend.OnDisconnectedFromLobby -= UpdateInviteButton;
                friend.OnDisconnectedFromLobby += UpdateInviteButton;
                friend.OnConnectedToLobby -= UpdateInviteButton;
                friend.OnConnectedToLobby += UpdateInviteButton;
                UpdateInviteButton();
            }

            addToFriendsButton.SetActive(add);
            if (add)
            {
                friend.OnFriendsInvateUpdated -= OnAddingToFriendStateUpdate;
                friend.OnFriendsInvateUpdated += OnAddingToFriendStateUpdate;
                addToFriendsButton.GetComponent<Button>().interactable = ready;
            }

            sendGiftButton.SetActive(send);
        }

        /// <summary>
        /// The success flag is ignored and the buttons are rebuilt from the friend's current state,
        /// which re-enables the add button that OnFriendInviteClick disabled if no invite is
        /// pending.
        /// </summary>
        private void OnAddingToFriendStateUpdate(bool success)
        {
            InitButtons();
        }

        /// <summary>
        /// The row starts shrinking before the remove request is awaited, so the UI does not wait
        /// for the request to finish.
        /// </summary>
        public async void Remove()
        {
            DestroyPanel(); 

            await friend.SendRemoveFriendRequest();
        }

        /// <summary>
        /// Only panels given a ScrollRectEnsureVisible respond: the row is scrolled to the center
        /// and its remove button is revealed.
        /// </summary>
        public void OnClick()
        {
            if (scrollRectEnsureVisible != null)
            {
                scrollRectEnsureVisible.CenterOnItem((RectTransform) transform);
                
                ShowRemoveButton();
            }
        }

        /// <summary>
        /// The same button kicks a friend who is already in the lobby and invites one who is not.
        /// The invite path shows the waiting icon and disables the button until
        /// RaceInviteButtorRestore or a lobby event redraws it.
        /// </summary>
        public async void OnRaceInviteClick()
        {
            if (friend.InLobby)
                PlayFabLobbyController.Instance.Own.Kick(friend);
            else
            {
                inviteToRaceButton.GetComponent<Button>().interactable = false;
                
                inviteToRaceIcon.SetActive(false);
                waitInviteToRaceIcon.SetActive(true);
                
                await friend.InviteToRace();
            }
        }

        /// <summary>
        /// In the lobby, only the kick icon shows and the button is enabled. Otherwise an invited
        /// friend shows the waiting icon with the button disabled, and an uninvited one shows the
        /// invite icon with the button enabled.
        /// </summary>
        private void UpdateInviteButton()
        {
            inviteToRaceIcon.SetActive(!friend.InLobby && !friend.InvitedToRace);
            waitInviteToRaceIcon.SetActive(!friend.InLobby && friend.InvitedToRace);
            
            kickIcon.SetActive(friend.InLobby);
            
            inviteToRaceButton.GetComponent<Button>().interactable = !friend.InvitedToRace || friend.InLobby;
        }

        private void RaceInviteButtorRestore()
        {
            inviteToRaceButton.GetComponent<Button>().interactable = true;

            inviteToRaceIcon.SetActive(true);
            waitInviteToRaceIcon.SetActive(false);
        }
        
        /// <summary>
        /// Disabled at once so that repeated clicks send no second request; InitButtons resets it
        /// when the friend reports an invite update.
        /// </summary>
        public async void OnFriendInviteClick()
        {
            addToFriendsButton.GetComponent<Button>().interactable = false;
            
            await friend.SendAddToFriendsRequest();
        }

        public void OnGiftSend()
        {
            Debug.Log("Gift!");
        }

        /// <summary>
        /// Removes handlers that were never added too, which C# ignores. The friend must already be
        /// set by Init.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            friend.OnFriendsInvateUpdated -= OnAddingToFriendStateUpdate;
            friend.OnRaceInviteRestore -= RaceInviteButtorRestore;
            friend.OnDisconnectedFromLobby -= UpdateInviteButton;
            friend.OnConnectedToLobby -= UpdateInviteButton; 
            friend.OnRemoved -= DestroyPanel;
            friend.OnOnlineStateChanged -= SwichOnline;
            friend.OnLoaded -= UpdateView;
        }
    }
}
