/*
 * Shows the player's key count and pulses the key icon each time the count changes. The indicator
 * hides itself while keys are still locked by the tutorial. Start subscribes Init to profile load
 * completion and also calls it once. Init copies the current key count into the animated value and
 * listens for key changes. OnDestroy removes both subscriptions. A click raises the static chest
 * event and then tells the menu state machine.
 */
using DeadlyRun.UI.Game;

namespace DeadlyRun.UI.Components.Indicators
{
    using System;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    using Core.Graphics;
    using Core.Players;
    using Utils;
    using DG.Tweening;

    public class KeyIndicator : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private Image icon;
        
        [EditorAssigned, SerializeField]
        private AnimatedValue value;

        public static event Action OnChestClicked;
        
        public void Start()
        {
            if (!Profile.Tutorial.IsKeysUnlocked)
            {
                gameObject.SetActive(false);
                return;
            }
            
            Profile.OnLoadComplete -= Init;
            Profile.OnLoadComplete += Init;
            Init();
        }

        public void Init()
        {
            value.Value = Profile.Inventory.Keys;
            // Removing first keeps a single subscription when a reload calls Init again.
            Profile.Inventory.KeysAmountChanged -= OnKeysAmountChanged;
            Profile.Inventory.KeysAmountChanged += OnKeysAmountChanged;
        }

        private void OnKeysAmountChanged(int amount)
        {
            value.Value = amount;

            // Completing any running pulse and resetting the scale to one keeps rapid changes from
            // stacking scale on top of scale.
            icon.transform.DOKill(true);
            icon.transform.localScale = Vector3.one;
            // Grows to 1.3 over 0.15s, and the two yoyo loops bring it back to 1, so each pulse
            // lasts 0.3s.
            icon.transform.DOScale(1.3f, 0.15f).SetLoops(2, LoopType.Yoyo);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Inventory is checked for null here, so teardown does not throw when no inventory
            // exists.
            if (Profile.Inventory != null)
            {
                Profile.Inventory.KeysAmountChanged -= OnKeysAmountChanged;
            }
            
            Profile.OnLoadComplete -= Init;
        }

        [UsedImplicitly]
        public void OpenChestRoom()
        {
            OnChestClicked?.Invoke();
            MenuFlowController.Instance.MenuStateMachine.OnKeyClicked();
        }
    }
}
