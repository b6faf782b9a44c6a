/*
 * Shows one friend in a lobby slot as a zombie figure with a name and id, dressed from the
 * friend's costume. Init binds a PlayFabFriend. If its data is loaded, the view is drawn at once;
 * otherwise a spinner shows until OnLoaded calls UpdateView. Free unbinds the handler, hides the
 * figure and leaves the slot free. For the host, tapping another player's zombie reveals a kick
 * button, which kicks that player through the lobby controller and frees the slot.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.UI;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Players
{
    public class FriendZombie : MonoBehaviour
    {

        public bool ForLocalPlayer;
        [SerializeField]
        [EditorAssigned]
        private HidingButton kickButton;
        [SerializeField]
        [EditorAssigned]
        private GameObject tapArea;
        [EditorAssigned]
        [SerializeField]
        private GameObject spinner;
        [SerializeField]
        [EditorAssigned]
        private GameObject rig;
        [SerializeField]
        [EditorAssigned]
        private Text displayName;
        [SerializeField]
        [EditorAssigned]
        private Text playerId;

        /// <summary>
        /// A null value marks the slot as free for IsFree.
        /// </summary>
        public PlayFabFriend friend { get; private set; }
        private Skeleton skeleton;
        public bool IsFree
        {
            get { return friend == null; }
        }

        [UsedImplicitly]
        public void Awake()
        {
            // UpdateView needs this Skeleton from the same object to change the head and skin and
            // to attach clothes.
            skeleton = GetComponent<Skeleton>();
        }

        [UsedImplicitly]
        public void OnClick()
        {

            // The kick button appears only for the host and only on a bound friend other than the
            // local player, so the host never sees it on their own zombie.
            if (MenuFlowController.Instance.MenuStateMachine.IsPlayWithFriendsHost
                && friend != null && friend.PlayFabId != PlayFabManager.Instance.PlayFabId)
            {
                kickButton.Show();
            }
        }

        [UsedImplicitly]
        public void OnKickClick()
        {
            // This uses friend without a check; it relies on OnClick showing the button only while
            // a friend is bound.
            Debug.Log("Kick zombie " + friend.DisplayName);
            PlayFabLobbyController.Instance.Own.Kick(friend);
            Free();
        }

        public void Free()
        {
            kickButton.Hide();
            if (friend != null)
            {
                // Unsubscribing keeps a later load of the old friend from redrawing this slot.
                friend.OnLoaded -= UpdateView;
                friend = null;
            }
            spinner.SetActive(false);
            displayName.gameObject.SetActive(false);
            displayName.gameObject.SetActive(false);
            rig.SetActive(false);
            playerId.text = "";
            playerId.text = "";
        }
        public void HideKickButton(GameObject source)
        {
            if (source == gameObject || source == kickButton || source == tapArea)
            {
                return;
            }
        }

        public void OnEnable()
        {
            spinner.SetActive(false);
            rig.gameObject.SetActive(false);
            displayName.gameObject.SetActive(false);
            playerId.gameObject.SetActive(false);
        }

        public void Init(PlayFabFriend friend)
        {
            Debug.Log("Init zombie view " + friend.DisplayName);
            // Free runs first so the previous friend's OnLoaded handler is removed and the view is
            // cleared before the new friend is bound.
            Free();
            this.friend = friend;
            
            if (friend.Loaded)
            {
                UpdateView();
            }
            else
            {
                spinner.SetActive(true);

                // UpdateView hides the spinner once the friend's data arrives.
                friend.OnLoaded += UpdateView;
            }
        }

        private void UpdateView()
        {
            Debug.Log("Update view for " + friend.DisplayName);
            spinner.SetActive(false);
            displayName.gameObject.SetActive(true);
            playerId.gameObject.SetActive(true);
            rig.SetActive(true);
            displayName.text = friend.DisplayName;
            playerId.text = "id: " + friend.ID;
            // Clothes are stripped first so items from a previously shown friend do not stay on
            // the skeleton.
            skeleton.RemoveAllClothes();
            GameGlobalMonoBehaviour<ZombieSkin>.Instance.UpdateHead(skeleton, friend.Costume.Head, friend.Costume.Jaw);
            GameGlobalMonoBehaviour<ZombieSkin>.Instance.UpdateSkin(skeleton, friend.Costume.Color);
            // Every cloth is built from the costume's Clothes values before any is attached.
            var clothes = friend.Costume.Clothes.Values.Select(ClothesFactory.CreateCloth).ToList();
            foreach (var cloth in clothes)
            {
                skeleton.AttachToSkeleton(cloth);
            }
        }
    }
}
