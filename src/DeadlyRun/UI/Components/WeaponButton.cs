/*
 * Drives the in-race weapon button: the current weapon sits in a sphere whose icon fills up during
 * cooldown, and the next weapon appears as a smaller preview. It also holds a countdown timer, a
 * spinner and a swap indicator. Init must run before the race starts so that the start unblocks
 * the button. Firing goes through the UI view, and when more weapons remain, Restore is scheduled
 * after the cooldown. The flags inCooldown, isSwitching and isBlocked decide whether clicks and
 * switches are accepted. InitIcons and SwitchWeapons keep the sprites in step with the player's
 * weapon pair.
 */
namespace DeadlyRun.UI.Components
{
    using DeadlyRun.Configs;
    using DeadlyRun.Game.Items.PlayerItems;
    using DeadlyRun.UI.Game;
    using JetBrains.Annotations;
    using DeadlyRun.Tools;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;
    using DG.Tweening;

    public class WeaponButton : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private GameUIView uiView;
        
        [SerializeField, EditorAssigned]
        private GameObject previewObject;

        [SerializeField, EditorAssigned]
        private GameObject reverceImage;

        [SerializeField, EditorAssigned]
        protected Image icon;

        [SerializeField, EditorAssigned]
        protected Image blackIcon;
        
        [EditorAssigned, SerializeField]
        private CanvasGroup sphere;
        
        [EditorAssigned, SerializeField]
        private Image previewIcon;
        
        [SerializeField, EditorAssigned]
        private Image spinner;
        
        /// <summary>
        /// Sets the length of the sphere and preview swap animation, limited in the inspector to
        /// 0.05 to 0.5 seconds.
        /// </summary>
        [EditorAssigned, SerializeField, Range(0.05f, 0.5f)]
        private float switchDuration = 0.15f;

        [SerializeField, EditorAssigned]
        private Text timer;
        
        /// <summary>
        /// Holds the delayed call that runs Restore once the cooldown ends. SkipRestoreTime
        /// completes it early.
        /// </summary>
        private Tween restoreCallingTween;
        
        private Tween iconFillingTween;
        
        private Sequence timerSequence;
        
        /// <summary>
        /// Set in Start and cleared only when Restore runs or when a breakCooldown scale-in
        /// finishes.
        /// </summary>
        private bool inCooldown;

        /// <summary>
        /// When set, the first race start restores the button at once instead of waiting out the
        /// cooldown.
        /// </summary>
        public bool SkipFirstTiming;
        
        /// <summary>
        /// Blocks both firing and switching until the race's Started event arrives.
        /// </summary>
        private bool isBlocked = true;
        
        private bool isSwitching;

        private Button button;
        
        private float cooldownTime;

        /// <summary>
        /// Stays null until the first InitIcons call or click. InitIcons compares against it to
        /// spot slots that go from empty to filled.
        /// </summary>
        private Tuple<PlayerItemType, PlayerItemType> currentWeapons;

        /// <summary>
        /// The preview is drawn at 0.6 scale, and the sphere shrinks to the same size while it
        /// cools down.
        /// </summary>
        private const float PreviewScale = 0.6f;
        /// <summary>
        /// The home anchored positions of the sphere and the preview are captured in Start. Every
        /// move animation snaps back to them when it ends.
        /// </summary>
        private Vector2 spherePosition;
        private Vector2 previewPosition;


        private void RotateReverceImage()
        {
            // Turns the swap indicator a further 180 degrees over 1s, but only while it is
            // visible.
            if(reverceImage.activeInHierarchy)
                reverceImage.transform.DOLocalRotate(reverceImage.transform.localEulerAngles + new Vector3(0, 0, 180), 1f).SetEase(Ease.InOutSine);
        }

        private void UpdateReverceImage()
        {
            // The swap indicator appears only when the player holds a second weapon.
            if (GameSceneController.Instance.LocalPlayer.CurrentWeapons.Second == PlayerItemType.None)
                HideReverceImage();
            else
                ShowReverceImage();
        }

        private void HideReverceImage()
        {
            // Both guards use activeInHierarchy, which is also false when a parent is inactive.
            if (!reverceImage.activeInHierarchy)
                return;
            
            reverceImage.transform.DOKill(false);
            // Shrinks to zero over 0.5s, and only then deactivates the object.
            reverceImage.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutSine).OnComplete(() => reverceImage.SetActive(false));
        }

        private void ShowReverceImage()
        {
            if (reverceImage.activeInHierarchy)
                return;
            
            reverceImage.transform.DOKill(false);
            // The object is activated before scaling up from its current scale, which is zero
            // after a hide.
            reverceImage.SetActive(true);
            reverceImage.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutSine);
        }
        
        [UsedImplicitly]
        public void Start()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
            // Keeps clicks ignored until the first Restore, even once the race has started.
            inCooldown = true;
            previewPosition = previewObject.GetComponent<RectTransform>().anchoredPosition;
            spherePosition = sphere.GetComponent<RectTransform>().anchoredPosition;
            // InvokeRepeating finds the method by its name string every 10 seconds, so renaming
            // RotateReverceImage stops the rotation without a compile error.
            InvokeRepeating("RotateReverceImage", 10f, 10f);
        }

        public void Init()
        {
            GameSceneController.Instance.Race.Started += OnRaceStarted;
        }

        private void OnRaceStarted()
        {
            isBlocked = false;
            // The cooldown comes from the local player's values, so the fill, the timer and the
            // delayed Restore all use the same length.
            cooldownTime = GameSceneController.Instance.LocalPlayer.Values.Get(PlayerParam.WeaponCooldownTime);
            StartFillAnimation();
            
            if (SkipFirstTiming)
            {
                Restore();
            }
            else
            {
                StartTimer((int)cooldownTime);
                restoreCallingTween = DOVirtual.DelayedCall(cooldownTime, Restore);
            }
        }

        protected void OnClick()
        {
            if (inCooldown || isSwitching || isBlocked)
            {
                return;
            }
            
            uiView.UseWeaponClicked();

            var player = GameSceneController.Instance.LocalPlayer;
            // Read after the use call. When it is false, nothing schedules Restore, so the button
            // stays in cooldown until InitIcons breaks it.
            var needRestore = player.HasMoreWeapons;
            currentWeapons = player.CurrentWeapons;
            
            // The cooldown is read again on each click, so a changed WeaponCooldownTime applies to
            // the next firing.
            cooldownTime = GameSceneController.Instance.LocalPlayer.Values.Get(PlayerParam.WeaponCooldownTime);
            inCooldown = true;

            if (needRestore)
            {
                restoreCallingTween = DOVirtual.DelayedCall(cooldownTime, Restore);
            }
            
            // The tweens inserted at time 0 run in parallel: over 0.2s the sphere grows to 1.3 and
            // fades out while the preview slides onto the sphere's position.
            var seq = DOTween.Sequence();
            const float scaleDuration = 0.2f;
            var seq1 = DOTween.Sequence();
            seq1.Append(sphere.transform.DOScale(new Vector3(1.3f, 1.3f), scaleDuration));
            seq1.Insert(0, sphere.DoAlpha(0, scaleDuration));
            
            var previewTransform = previewObject.GetComponent<RectTransform>();
            
            // Insert returns seq1, so this OnComplete belongs to the whole of seq1. It runs when
            // seq1 ends, after the callback appended below.
            seq1.Insert(0, previewTransform.DOAnchorPos(spherePosition, scaleDuration))
                .OnComplete(() =>
                {
                    previewTransform.anchoredPosition = previewPosition;
                    // The preview snaps home at zero scale. It pops back to preview size with the
                    // new next-weapon sprite only if a second weapon remains.
                    previewTransform.localScale = Vector3.zero;

                    if (currentWeapons.Second != PlayerItemType.None)
                    {
                        Debug.Log($"next is {currentWeapons.Second}");
                        previewObject.transform.DOScale(new Vector3(PreviewScale, PreviewScale), 0.2f).SetEase(Ease.OutBack);
                        previewIcon.sprite = WeaponsInfo.Instance.GetWeaponByType(currentWeapons.Second).Image;
                    }
                });
            
            seq1.AppendCallback(() =>
            {
                if (needRestore)
                {
                    // Puts the sphere back at preview size with the new current weapon.
                    // StartFillAnimation then restarts the fill from zero and undoes the fade.
                    sphere.transform.localScale = new Vector3(PreviewScale, PreviewScale);
                    blackIcon.sprite = icon.sprite =
                        WeaponsInfo.Instance.GetWeaponByType(currentWeapons.First).Image;
                    StartFillAnimation();
                }
            });
            
            seq.Append(seq1);

            if (needRestore)
            {
                // The countdown starts only once seq1 has finished, which is 0.2s after the click.
                seq.AppendCallback(() => StartTimer((int) cooldownTime));
            }

            if (needRestore)
            {
                // The spinner stays visible until Restore hides it.
                spinner.gameObject.SetActive(true);
            }
        }

        private void StartFillAnimation()
        {
            // Fills the icon from 0 to 1 over the cooldown. Restore kills this tween with
            // completion, so the fill jumps straight to full.
            icon.fillAmount = 0;
            
            iconFillingTween = DOTween
                .To(() => icon.fillAmount, value => icon.fillAmount = value, 1, cooldownTime)
                .OnComplete(() => icon.fillAmount = 1);
                
            sphere.alpha = 1;
            UpdateReverceImage();            
        }

        [UsedImplicitlyAttribute]
        public void TrySwitchWeapons()
        {
            Debug.Log($"try switch: {isSwitching} {isBlocked}");
            
            // Switching is refused while a swap is animating, before the race starts, and
            // throughout a tutorial race.
            if (isSwitching || isBlocked || DeadlyRun.Game.Race.CurrentRace is TutorialRace)
                return;
            
            Debug.Log($"call switch");
            
            // This only asks the UI view for a switch. The swap animation itself lives in
            // SwitchWeapons.
            uiView.WeaponsSwitchClicked();
        }

        public void SwitchWeapons()
        {
            // Blocks clicks and further switches until the swap ends switchDuration seconds later.
            isSwitching = true;
            
            // Outside cooldown the two swap sizes as they cross. During cooldown the sphere is
            // already at preview size and stays there.
            if (!inCooldown)
            {
                previewObject.transform.DOScale(Vector3.one, switchDuration);
                sphere.transform.DOScale(new Vector3(PreviewScale, PreviewScale), switchDuration);
            }
            
            var sphereTransform = sphere.GetComponent<RectTransform>();
            var previewTransform = previewObject.GetComponent<RectTransform>();
            
            previewTransform.DOAnchorPos(spherePosition, switchDuration);
                
            sphereTransform.DOAnchorPos(previewPosition, switchDuration)
                .OnComplete(() =>
                {
                    // Both objects snap back to their home positions and sizes, and only the
                    // sprites trade places. That makes it look as if the pair swapped.
                    previewTransform.anchoredPosition = previewPosition;
                    previewObject.transform.localScale = new Vector3(PreviewScale, PreviewScale);
                    
                    sphereTransform.anchoredPosition = spherePosition;
                    if(!inCooldown)
                        sphere.transform.localScale = Vector3.one;

                    var spr = previewIcon.sprite;
                    previewIcon.sprite = icon.sprite;
                    icon.sprite = spr;
                    blackIcon.sprite = spr;

                    isSwitching = false;
                });
        }
        
        private void StartTimer(int time)
        {
            timer.gameObject.SetActive(true);
            timerSequence = DOTween.Sequence();

            // Each whole second gets one callback and a 1s interval. With a cooldownTime of 3.5, j
            // takes the values 3.5, 2.5, 1.5 and 0.5, so the timer shows 4, 3, 2 and 1 across 4
            // seconds before hiding.
            for (var j = cooldownTime; j > 0; j--)
            {
                // Declared inside the loop, so each callback captures its own value.
                var left = Mathf.CeilToInt(j);
                timerSequence.AppendCallback(() =>
                {
                    if(timer != null)
                        timer.text = left.ToString();
                }).AppendInterval(1f);
            }

            timerSequence.OnComplete(() =>
            {
                timer?.gameObject.SetActive(false);
            });
        }

        public void SkipRestoreTime()
        {
            // Completing the delayed call runs its Restore callback straight away.
            restoreCallingTween.Kill(true);
        }

        private void Restore()
        {
            // Kill(false) drops the pending delayed call without running it again. Completing the
            // fill and timer tweens sets the fill to full and hides the timer through its
            // OnComplete.
            restoreCallingTween.Kill(false);
            spinner.gameObject.SetActive(false);
            var seq = DOTween.Sequence();
            seq.Append(sphere.transform.DOScale(Vector3.one, 0.2f));
            inCooldown = false;
            iconFillingTween.Kill(true);
            timerSequence.Kill(true);
        }

        private Tweener PunchObject(Transform obj)
        {
            // Yoyo scales to 1.1 and back to the starting scale, taking 0.4s in total.
            return obj.DOScale(new Vector3(1.1f, 1.1f), 0.2f).SetLoops(2, LoopType.Yoyo);
        }

        public void InitIcons(PlayerItemType weaponType, PlayerItemType preview, bool breakCooldown)
        {
            UpdateReverceImage();            
                
            // && binds tighter than ||, so this runs on the first call, or when the current slot
            // was empty and now holds a weapon.
            if (currentWeapons == null || currentWeapons.First == PlayerItemType.None && weaponType != PlayerItemType.None)
            {
                if (breakCooldown)
                {
                    // With breakCooldown, the sphere pops in from zero, and the cooldown ends when
                    // that 0.2s scale finishes. Without it, the sphere waits shrunk with an empty
                    // fill.
                    sphere.transform.localScale = Vector3.zero;
                    sphere.transform.DOKill(false);
                    sphere.DOKill(false);
                    previewObject.GetComponent<RectTransform>().DOKill(false);
                    sphere.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        inCooldown = false;
                    });
                    sphere.DoAlpha(1f, 0.2f);
                }
                else
                {
                    sphere.transform.localScale = new Vector3(PreviewScale, PreviewScale);
                    icon.fillAmount = 0f;
                }
            }
            
            if (currentWeapons == null || currentWeapons.Second == PlayerItemType.None)
            {
                // A next weapon that appears in a previously empty preview slot punches the sphere
                // and grows the preview in.
                if (preview != PlayerItemType.None)
                {
                    PunchObject(sphere.transform);
                    previewObject.transform.DOScale(new Vector3(PreviewScale, PreviewScale), 0.2f).SetEase(Ease.OutBack);
                }
            }

            if (weaponType != PlayerItemType.None)
            {
                if (!icon.gameObject.activeSelf)
                {
                    icon.gameObject.SetActive(true);
                    blackIcon.gameObject.SetActive(true);
                }

                var info = WeaponsInfo.Instance.GetWeaponByType(weaponType).Image;
                icon.sprite = info;
                blackIcon.sprite = info;
            }

            if (preview != PlayerItemType.None)
            {
                if (!previewIcon.gameObject.activeSelf)
                {
                    previewIcon.gameObject.SetActive(true);
                }
                previewIcon.sprite = WeaponsInfo.Instance.GetWeaponByType(preview).Image;
            }

            // The pair is stored after the checks above, so the next call compares against this
            // state.
            currentWeapons = new Tuple<PlayerItemType, PlayerItemType>(weaponType, preview);
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void Update()
        {
            // Enter or keypad Enter acts as a click and goes through the same checks as a button
            // press.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnClick();
            }
        }
    }
}
