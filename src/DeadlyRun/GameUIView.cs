using System;
using System.Collections;
using System.Collections.Generic;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.UI;
using DeadlyRun.Quests;
using DeadlyRun.UI;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Game;
using DeadlyRun.UI.Game.Hitlist;
using DeadlyRun.UI.Game.Hitlist.HitEvents;
using DeadlyRun.UI.Windows.Quests;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun
{
    /// <summary>
    /// The race scene's HUD: its panels, countdowns, weapon and boost buttons, stomach, track
    /// progress, finish table, hit feed, warnings and quest notices.
    /// </summary>
    public class GameUIView : MonoBehaviour
    {
        [SerializeField] private List<Hud> huds = new List<Hud>();
        [SerializeField] private WeaponButton weaponButton;
        [SerializeField] private Button switchButton;
        [SerializeField] private Button runButton;
        [SerializeField] private StomachIndicator stomachIndicator;
        [SerializeField] private HUDTimeLine timeLine;
        [SerializeField] private HitList hitList;
        [SerializeField] private Text countdown;
        [SerializeField] private Timer networkCountdown;
        [SerializeField] private CanvasGroup finishTable;
        [SerializeField] private List<Text> finishRows = new List<Text>();
        [SerializeField] private GameObject errorPanel;
        [SerializeField] private Text errorText;
        [SerializeField] private RectTransform warnings;
        [SerializeField] private WarningSign warningPrefab;
        [SerializeField] private QuestPopUpWindow questPopUpPrefab;

        public DiscoBallImage DiscoBallImage;

        /// <summary>
        /// The weapon button was pressed: the local player uses its current weapon.
        /// </summary>
        public event Action WeaponClicked = () => { };

        public event Action SwitchWeaponsClicked = () => { };

        private void Start()
        {
            runButton.onClick.AddListener(() => GameSceneController.Instance.LocalPlayer?.EmptyStomach());
            switchButton.onClick.AddListener(weaponButton.TrySwitchWeapons);
        }

        public void Init(float startX, float finishX)
        {
            timeLine.Init(startX, finishX);
        }

        public void InitUserPlayer(PlayerController player)
        {
            stomachIndicator.Subscribe(player);
            weaponButton.Init();
        }

        public void AddPlayer(PlayerController player)
        {
            timeLine.AddIcon(player, player.IsControlledByLocalPlayer);
        }

        /// <summary>
        /// Shows the panel of that type and hides the others that are shown.
        /// </summary>
        public void ChangeHud(HudType type)
        {
            foreach (var hud in huds)
            {
                if (hud.HudType == type && !hud.gameObject.activeSelf)
                {
                    hud.Show();
                }
                else if (hud.HudType != type && hud.gameObject.activeSelf)
                {
                    hud.Hide();
                }
            }
        }

        public void SwitchToRaceHud()
        {
            ChangeHud(HudType.Race);
        }

        public void HideBoostersHud()
        {
            foreach (var hud in huds)
            {
                if (hud.HudType == HudType.Boosters && hud.gameObject.activeSelf)
                {
                    hud.Hide(true);
                }
            }
        }

        /// <summary>
        /// Counts down the seconds before the start, then shows "GO!" for a second.
        /// </summary>
        public void StartCountdown(int seconds)
        {
            StartCoroutine(Countdown(seconds));
        }

        private IEnumerator Countdown(int seconds)
        {
            countdown.gameObject.SetActive(true);
            for (var left = seconds; left > 0; left--)
            {
                countdown.text = left.ToString();
                yield return new WaitForSeconds(1);
            }
            countdown.text = "GO!";
            yield return new WaitForSeconds(1);
            countdown.gameObject.SetActive(false);
        }

        /// <summary>
        /// Counts down the wait for other players.
        /// </summary>
        public void StartNetworkCountdown(int seconds)
        {
            networkCountdown.gameObject.SetActive(true);
            networkCountdown.StartTimer(TimeSpan.FromSeconds(seconds), true);
        }

        public void StopNetworkCountdown()
        {
            networkCountdown.Stop();
            networkCountdown.gameObject.SetActive(false);
        }

        public void ChangeWeapon(Tuple<PlayerItemType, PlayerItemType> weapons, bool breakCooldown)
        {
            weaponButton.InitIcons(weapons.First, weapons.Second, breakCooldown);
        }

        public void SwitchWeapons()
        {
            weaponButton.SwitchWeapons();
        }

        public void UseWeaponClicked()
        {
            WeaponClicked();
        }

        public void WeaponsSwitchClicked()
        {
            SwitchWeaponsClicked();
        }

        /// <summary>
        /// Writes the finisher into the row of its place, e.g. "2. Bob 01:05.32". The user's own
        /// finish fades the table in, and then the menu flow goes on to its Next button.
        /// </summary>
        public void ShowPlayerFinished(PlayerController player, int place, TimeSpan time)
        {
            if (place <= finishRows.Count)
            {
                finishRows[place - 1].text = $"{place}. {player.Name} {time:mm\\:ss\\.ff}";
            }
            if (!player.IsControlledByLocalPlayer)
            {
                return;
            }
            finishTable.gameObject.SetActive(true);
            finishTable.alpha = 0;
            finishTable.DOFade(1, 1).OnComplete(() =>
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetAnimationIsOverTrigger());
        }

        public void ProcessHitEvent(HitEvent hitEvent)
        {
            hitList.AddEvent(hitEvent);
        }

        /// <summary>
        /// Puts a sign at the screen edge pointing from the player to the weapon coming at it.
        /// </summary>
        public void CreateWarning(Transform target, ITargetedWeapon weapon)
        {
            var sign = Instantiate(warningPrefab, warnings);
            sign.gameObject.SetActive(true);
            sign.SetParams(target, weapon, warnings);
        }

        public void ShowPopUp(Quest quest)
        {
            Instantiate(questPopUpPrefab).Init(quest, transform);
        }

        public void OnErrorOccured(string message)
        {
            errorPanel.SetActive(true);
            errorText.text = message;
        }
    }
}
