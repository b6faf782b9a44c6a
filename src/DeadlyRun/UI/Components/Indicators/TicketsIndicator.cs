/*
 * Shows the profile's ticket count and briefly pulses it whenever the count changes. The indicator
 * stays hidden until the tutorial enables the ticket shop, and that flag is checked again on each
 * level-up. Init copies the current count and subscribes to ticket changes. Start also subscribes
 * Init to profile load completion, so a reload refreshes the value. OnDestroy removes all three
 * subscriptions and skips any whose profile section is null.
 */
using System.Diagnostics.CodeAnalysis;
using DeadlyRun.Core.Graphics;
using DeadlyRun.Core.Players;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Components.Indicators
{
    public class TicketsIndicator : MonoBehaviour
    {
        [SerializeField, EditorAssigned] private AnimatedValue value;
        
        public void Start()
        {
            if (!Profile.Tutorial.IsTicketShopEnabled)
            {
                // The handler still runs while the object is inactive, because it is an event
                // subscription and not a per-frame update.
                Profile.Level.LevelUp += CheckIfShouldEnable;
                gameObject.SetActive(false);
            }
            else
            {
                // Removing before adding leaves exactly one load-completion subscription.
                Profile.OnLoadComplete -= Init;
                Profile.OnLoadComplete += Init;                
                // Init also runs at once here, so the value is set without waiting for the next
                // profile load.
                Init();
            }
        }

        /// <summary>
        /// The level argument is ignored and the flag is read again instead. The handler stays
        /// subscribed, so a later level-up calls Init again, which Init's remove-then-add
        /// tolerates.
        /// </summary>
        private void CheckIfShouldEnable(int level)
        {
            if (Profile.Tutorial.IsTicketShopEnabled)
            {
                gameObject.SetActive(true);
                Init();
            }
        }

        public void Init()
        {
            value.Value = Profile.Inventory.Tickets;
            // Level-ups and reloads call Init again: removing first keeps a single subscription.
            Profile.Inventory.TicketsAmountChanged -= OnTicketsAmountChanged;
            Profile.Inventory.TicketsAmountChanged += OnTicketsAmountChanged;
        }

        private void OnTicketsAmountChanged(int amount)
        {
            value.Value = amount;
            // DOKill(true) completes any running pulse and resets the scale to 1. A new pulse
            // therefore never starts from a half-grown size. The pulse grows to 1.3 over 0.15 s
            // and yoyos back, for 0.3 s in all.
            transform.DOKill(true);
            transform.localScale = Vector3.one;
            transform.DOScale(1.3f, 0.15f).SetLoops(2, LoopType.Yoyo);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Inventory and Level may already be null during teardown, so each removal is guarded.
            if (Profile.Inventory != null)
            {
                Profile.Inventory.TicketsAmountChanged -= OnTicketsAmountChanged;
            }
            Profile.OnLoadComplete -= Init;
            if (Profile.Level != null)
            {
                Profile.Level.LevelUp -= CheckIfShouldEnable;
            }
        }

        [UsedImplicitly]
        public void OpenTicketShop()
        {
            Debug.LogError("OpenTicketShopRoom");
        }
    }
}
