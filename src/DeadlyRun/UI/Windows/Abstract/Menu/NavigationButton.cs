/*
 * Makes a Window-derived button that raises ButtonPressed on its first click and ignores every
 * click after that.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract.Menu
{
    [RequireComponent(typeof(Button))]
    public class NavigationButton : Window
    {
        private Button button;
        /// <summary>
        /// Starting with an empty handler lets Pressed invoke the event without a null check.
        /// </summary>
        public event Action ButtonPressed = () => { };
        private bool pressed;

        public override void Awake()
        {
            base.Awake();

            button = GetComponent<Button>();

            button.onClick.AddListener(Pressed);
        }

        private void Pressed()
        {
            // pressed is never reset, so each instance raises ButtonPressed at most once.
            if (pressed) return;
            pressed = true;
            ButtonPressed();
        }
    }
}
