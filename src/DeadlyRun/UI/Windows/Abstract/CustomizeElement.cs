/*
 * Shows one cloth slot in the customize list. Init sets the premium or simple background and the
 * lock or "new" state. When the cloth is not yet purchased, it also shows a price in Teeth for
 * premium cloth and in CoinZ for the rest. LoadIcon swaps the spinner for the icon later. DressUp
 * and TakeOff animate the hanger, Select and Deselect toggle the highlight, and OnClick reports
 * the element through ElementClicked.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Components;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class CustomizeElement : MonoBehaviour
    {
        [SerializeField]
        [EditorAssigned]
        private Image spinner;

        [SerializeField]
        [EditorAssigned]
        private Image icon;

        [SerializeField]
        [EditorAssigned]
        private GameObject premiumBack;

        [SerializeField]
        [EditorAssigned]
        private GameObject selectedBack;

        [SerializeField]
        [EditorAssigned]
        private GameObject simpleBack;

        [SerializeField]
        [EditorAssigned]
        private GameObject newLabel;

        [SerializeField]
        [EditorAssigned]
        private PriceGroup price;

        [SerializeField]
        [EditorAssigned]
        private GameObject hanger;

        [SerializeField]
        [EditorAssigned]
        private GameObject lockGroup;

        private GameObject back;

        /// <summary>
        /// Starts with an empty delegate so Invoke works with no subscribers.
        /// </summary>
        public event Action<CustomizeElement> ElementClicked = delegate { };

        public ClothData Cloth { get; private set; }

        /// <summary>
        /// Set to true only in Init, for cloth that is not opened; never reset.
        /// </summary>
        public bool Locked { get; private set; }

        public void Init(ClothData clothData)
        {
            Cloth = clothData;

            // Init only turns objects on, so the prefab's starting state decides what stays
            // hidden.
            if (clothData.premium)
            {
                premiumBack.SetActive(true);
            }
            else
            {
                simpleBack.SetActive(true);
            }

            var model = Cloth.Model;

            // Lock and "new" label are exclusive; an opened cloth gets the label only while its
            // model still needs the open animation.
            if (!clothData.IsOpened)
            {
                Locked = true;
                lockGroup.gameObject.SetActive(true);
            }
            else if (model.NeedShowOpenAnimation)
            {
                newLabel.SetActive(true);
                newLabel.transform.DOKill();
                // Pulses between the label's scale and 1.1 every 0.7 seconds until DOKill. The
                // inventory is told that the animation was shown.
                newLabel.transform.DOScale(new Vector3(1.1f, 1.1f), 0.7f).SetLoops(-1, LoopType.Yoyo);
                Profile.Inventory.OnOpenAnimationShown(model);
            }

            if (model == null)
            {
                Debug.Log(string.Format("no model for id {0}", Cloth.id));
            }

            if (!model.IsPurchased)
            {
                price.Init(clothData.premium ? CurrencyType.Teeth : CurrencyType.CoinZ, model.Price);
                price.gameObject.SetActive(true);
            }
        }

        public void LoadIcon()
        {
            // Repeated calls do nothing once the icon is visible.
            if (icon.gameObject.activeSelf)
            {
                return;
            }

            spinner.gameObject.SetActive(false);
            icon.gameObject.SetActive(true);
            icon.sprite = Cloth.Icon;
        }

        public void DressUp()
        {
            hanger.SetActive(true);
            // Killing tweens first stops a running TakeOff, whose OnComplete would otherwise hide
            // the hanger. The hanger then pops in from zero over 0.1 seconds.
            hanger.transform.DOKill();
            hanger.transform.localScale = Vector3.one;
            hanger.transform.DOScale(Vector3.zero, 0.1f).From().SetEase(Ease.OutBack);
        }

        public void TakeOff()
        {
            hanger.transform.DOKill();
            // Shrinks, then hides and resets the scale to one so the next DressUp starts from full
            // size.
            hanger.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
            {
                hanger.SetActive(false);
                hanger.transform.localScale = Vector3.one;
            });
        }

        public void Select()
        {
            // Selecting also clears the "new" label.
            newLabel.SetActive(false);
            selectedBack.SetActive(true);
        }

        public void Deselect()
        {
            selectedBack.SetActive(false);
        }

        [UsedImplicitly]
        public void OnClick()
        {
            ElementClicked.Invoke(this);
        }

        public void RemovePrice()
        {
            price.gameObject.SetActive(false);
        }
    }
}
