/*
 * Menu widget that lets the player move boosters from inventory slots into a row of chosen slots.
 * Start fills the slots from the chest, or in infinite-booster mode from the profile's booster
 * list with unlimited amounts, and attaches press handlers. A press on a slot calls Select, which
 * moves an amount to the matching or first empty chosen slot and turns on effect indicators. A
 * press on a chosen slot calls Unselect, which moves it back. ChosenBoosters reads the outcome,
 * and AddOne adds items to slots after Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Assets.Source.Base.Utils;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.UI.Components;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Core.Players.Boosters
{
    public class BoosterChestView : MonoBehaviour
    {
        /// <summary>
        /// Builds a new list on every read, holding the type and amount of each non-empty chosen
        /// slot, in slot order.
        /// </summary>
        public List<Tuple<BoosterType, int>> ChosenBoosters => chosen
            .Where(slot => !slot.IsEmpty)
            .Select(slot => new Tuple<BoosterType, int>(slot.Type, slot.Amount)).ToList();

        [SerializeField, EditorAssigned] private List<BoosterSlot> slots;
        [SerializeField, EditorAssigned] private List<BoosterSlot> chosen;
        [SerializeField, EditorAssigned] private List<EffectIndicator> indicators;
        [SerializeField, EditorAssigned] private GameObject tapLabel;

        private BoostersChest chest;
        /// <summary>
        /// Tracks slots that already have press handlers, so AddOne never attaches a second set to
        /// a slot that Start wired.
        /// </summary>
        private readonly HashSet<BoosterSlot> wired = new HashSet<BoosterSlot>();

        [UsedImplicitly]
        public void Start()
        {
            chest = Profile.Inventory.Chest;
            var infinteBoosters = GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode.InfinteBoosters;
            var boosters = infinteBoosters
                ? Profile.Boostery.boosters.Select(type => new Tuple<BoosterType, int>(type, int.MaxValue))
                    .ToList()
                : chest.Boosters;

            // Slot i takes the i-th booster. Slots past the booster count but below chest capacity
            // stay empty and unwired until AddOne fills them. Slots from Capacity upward are
            // closed.
            for (var i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (i < boosters.Count)
                {
                    var tup = boosters[i];
                    slot.Type = tup.First;
                    slot.Amount = tup.Second;
                    wired.Add(slot);
                    // A short press moves one item, or the whole amount in infinite mode; a long
                    // press always moves the whole amount.
                    slot.SlotPressed += sl => Select(sl, infinteBoosters ? sl.Amount : 1);
                    slot.SlotLongPressed += sl => Select(sl, sl.Amount);
                }
                else if (i >= chest.Capacity)
                {
                    slot.InitAsClosed();
                }
            }

            foreach (var indicator in chosen)
            {
                indicator.SlotPressed += ind => Unselect(ind, infinteBoosters ? ind.Amount : 1);
                indicator.SlotLongPressed += ind => Unselect(ind, ind.Amount);
            }
        }

        BoosterSlot FindIndicator(BoosterType boosterType) =>
            chosen.FirstOrDefault(indicator => !indicator.IsEmpty && indicator.Type == boosterType);

        BoosterSlot FindSlot(BoosterType boosterType) =>
            slots.FirstOrDefault(slot => !slot.IsEmpty && slot.Type == boosterType);

        void Unselect(BoosterSlot indicator, int amount)
        {
            if (indicator.IsEmpty)
                return;

            // Returns items to the slot that already holds this type, otherwise to the first empty
            // slot.
            var slot = FindSlot(indicator.Type) ?? slots.FirstOrDefault(sl => sl.IsEmpty);

            slot.Type = indicator.Type;
            slot.Amount += amount;
            indicator.Amount -= amount;

            // Effect indicators turn off only once the chosen slot is emptied; for example,
            // returning 1 of 3 leaves them shown.
            if (indicator.Amount > 0)
                return;

            foreach (var effect in slot.Effects)
            {
                var eff = indicators
                    .FirstOrDefault(ind => ind.gameObject.activeSelf && ind.Param == effect.Parameter);
                eff?.Deactivate();
            }
        }

        void Select(BoosterSlot slot, int amount)
        {
            if (slot.IsEmpty)
                return;

            // Stacks onto a chosen slot of the same type, else the first empty one. If every
            // chosen slot holds another type, the press is ignored.
            var indicator = FindIndicator(slot.Type) ?? chosen.FirstOrDefault(ind => ind.IsEmpty);

            if (indicator == null)
                return;

            // Indicators are activated only when this type starts a new stack, one per effect.
            // Example: pressing a Speed slot holding 3 gives a chosen Speed slot with 1 and leaves
            // 2; a long press then moves the other 2 without activating more indicators.
            if (indicator.Type != slot.Type || indicator.Amount == 0)
            {
                foreach (var effect in slot.Effects)
                {
                    var eff = FindEmptyIndicator();
                    eff.gameObject.SetActive(true);
                    eff.Init(effect, slot.Color);
                }
            }

            indicator.Type = slot.Type;
            indicator.Amount += amount;
            slot.Amount -= amount;
            Debug.Log("selecting boosters...");
            tapLabel.SetActive(false);
        }

        public void HideTapLabel()
        {
            tapLabel.SetActive(false);
        }

        public void CheckTapLabel()
        {
            // Shows the label again only when no chosen slot holds anything.
            if (chosen.All(sl => sl.IsEmpty))
                tapLabel.SetActive(true);
        }

        /// <summary>
        /// An indicator counts as free while its GameObject is inactive; Select activates it and
        /// Unselect deactivates it.
        /// </summary>
        EffectIndicator FindEmptyIndicator() => indicators.FirstOrDefault(effect => !effect.gameObject.activeSelf);

        public void AnimateCounters()
        {
        }

        public void SendDragEventToSlots()
        {
            // GetComponentsInChildren includes this object itself and, by default, only active
            // children.
            foreach (var longPressHandler in GetComponentsInChildren<LongPressHandler>())
                longPressHandler.OnInitializeDrag();
        }

        public void AddOne(BoosterType boosterType)
        {
            var boosterSlot = FindSlot(boosterType);
            BoosterSlot slot;
            if (boosterSlot != null)
            {
                slot = boosterSlot;
            }
            else
            {
                // Event handlers are attached only when a slot without them is taken; if no
                // empty slot exists this line throws.
                slot = slots.FirstOrDefault(sl => sl.IsEmpty);
                if (wired.Add(slot))
                {
                    slot.SlotPressed += OnSlotPressed;
                    slot.SlotLongPressed += OnSlotLongPressed;
                }
            }

            slot.Type = boosterType;
            slot.Amount++;
        }

        void OnSlotLongPressed(BoosterSlot sl) => Select(sl, sl.Amount);

        /// <summary>
        /// Unlike the handlers attached in Start, a short press on a slot wired here always moves
        /// one item, even in infinite mode.
        /// </summary>
        void OnSlotPressed(BoosterSlot sl) => Select(sl, 1);
    }
}
