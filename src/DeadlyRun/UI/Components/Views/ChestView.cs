/*
 * Represents a selectable chest that carries the reward list given to Init. While the chest is
 * active, a click raises ChestClicked with the chest itself. After Open, the chest shows the
 * opened sprite in the faded colour, and a click only shakes it. Reset returns it to the closed,
 * non-silver, clickable state and pops it in. SetSilver swaps in the silver sprite and shows the
 * play image without changing whether the chest is clickable.
 */
namespace DeadlyRun.UI.Components.Views
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DeadlyRun.Game.Players.Rewards;

    public class ChestView : MonoBehaviour
    {
        [EditorAssigned, SerializeField]
        private Button button;
        
        [SerializeField, EditorAssigned]
        private GameObject playImage;

        [EditorAssigned, SerializeField]
        private Sprite openedChestSprite;
        
        [EditorAssigned, SerializeField]
        private Image chestImage;

        [SerializeField, EditorAssigned]
        private Color fadedColor;
        
        private bool silver;
        
        public bool isSilver => silver;
        
        public void SetSilver()
        {
            silver = true;
            chestImage.sprite = silverChestSprite;
            playImage.SetActive(true);
        }

        [EditorAssigned, SerializeField]
        private Sprite closedChestSprite;

        [SerializeField, EditorAssigned]
        private Sprite silverChestSprite;

        /// <summary>
        /// Starts true, so a freshly created chest reports clicks before any Reset.
        /// </summary>
        private bool active = true;

        /// <summary>
        /// Starting with an empty handler lets OnClick invoke the event directly even when nothing
        /// has subscribed.
        /// </summary>
        public event Action<ChestView> ChestClicked = a => { };

        public List<Reward> Rewards { get; private set; }

        [UsedImplicitly]
        public void Awake()
        {
            button.onClick.AddListener(OnClick);
            // The play image stays hidden until SetSilver turns it on.
            playImage.SetActive(false);
        }

        private void OnClick()
        {
            if (active)
            {
                ChestClicked(this);
            }
            else
            {
                Shake();
            }
        }

        public void Open()
        {
            active = false;
            chestImage.sprite = openedChestSprite;
            chestImage.color = fadedColor;
            playImage.SetActive(false);
        }

        public void Reset()
        {
            active = true;
            chestImage.gameObject.SetActive(true);
            silver = false;
            chestImage.sprite = closedChestSprite;
            chestImage.color = Color.white;
            playImage.SetActive(false);
            // From() animates the scale from zero up to its current value with an overshoot. The
            // random delay of 0 to about 0.33s staggers several chests that reset together.
            transform.DOScale(Vector3.zero, 0.3f).From().SetEase(Ease.OutBack).SetDelay(UnityEngine.Random.value / 3);
        }

        public void Deactivate()
        {
        }

        public void Init(List<Reward> rewards)
        {
            Rewards = rewards;
        }

        public void Shake()
        {
            // Stops the running tweens on this transform without finishing them. Zeroing the
            // rotation then keeps repeated shakes from adding their offsets together.
            transform.DOKill(false);
            transform.rotation = Quaternion.identity;
            
            // Shakes for 0.3s around the z axis, up to 10 degrees, with 10 vibrations and 90
            // randomness.
            transform.DOShakeRotation(0.3f, Vector3.forward * 10f, 10, 90f);
        }
    }
}
