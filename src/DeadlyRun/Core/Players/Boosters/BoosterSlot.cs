using System;
using System.Collections.Generic;
using DeadlyRun.Assets.Source.Base.Utils;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.UI.Components.Views;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Core.Players.Boosters
{
    /// <summary>
    /// A slot of the booster chest screen holding a stack of one booster type; a tap or a long
    /// press on it is reported to the screen.
    /// </summary>
    [RequireComponent(typeof(LongPressHandler))]
    public class BoosterSlot : MonoBehaviour
    {
        [SerializeField, EditorAssigned] private Transform viewParent;
        [SerializeField, EditorAssigned] private Text amountText;
        [SerializeField, EditorAssigned] private GameObject closedLock;

        private PotionView view;
        private BoosterType type;
        private int amount;
        private bool closed;

        public event Action<BoosterSlot> SlotPressed = slot => { };
        public event Action<BoosterSlot> SlotLongPressed = slot => { };

        public bool IsEmpty => amount <= 0;

        public Color Color => view != null ? view.Color : Color.white;

        public IEnumerable<Effect> Effects => Booster.CreateByType(type).GetEffects();

        public BoosterType Type
        {
            get { return type; }
            set
            {
                if (view != null && type == value)
                    return;
                type = value;
                if (view != null)
                    Destroy(view.gameObject);
                view = Icons.GetBoosterView(type);
                view.transform.SetParent(viewParent, false);
                view.gameObject.SetActive(!IsEmpty);
            }
        }

        /// <summary>
        /// int.MaxValue stands for an endless stack, shown without a number.
        /// </summary>
        public int Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                amountText.text = IsEmpty || amount == int.MaxValue ? "" : amount.ToString();
                if (view != null)
                    view.gameObject.SetActive(!IsEmpty);
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            var handler = GetComponent<LongPressHandler>();
            handler.Pressed += () => { if (!closed) SlotPressed(this); };
            handler.LongPressed += () => { if (!closed) SlotLongPressed(this); };
        }

        /// <summary>
        /// A slot beyond the chest's capacity: locked, and never filled.
        /// </summary>
        public void InitAsClosed()
        {
            closed = true;
            closedLock.SetActive(true);
        }
    }
}
