/*
 * Decides what a collected weapon pickup gives. It runs on every client through PickUp.OnCollide.
 * On a client that does not control the collecting player, it only gives the weapon and reverts
 * the animation. On that player's own client, it pays coins when CurrentWeapons.Second is anything
 * other than None, otherwise gives a weapon, and shows a matching pop-up for one second.
 */
using DeadlyRun.Data;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Wallet;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Game.Items
{
    public class WeaponPickUp : PickUp
    {
        [SerializeField, EditorAssigned]
        private bool RandomWeapon = true;

        [SerializeField, EditorAssigned]
        private PlayerItemType playerItemType = PlayerItemType.AngelWings;

        [EditorAssigned, SerializeField]
        private CanvasGroup coinzPopUp;

        [SerializeField, EditorAssigned]
        private CanvasGroup weaponPopUp;

        [EditorAssigned, SerializeField]
        private Text coinzAmount;

        [EditorAssigned, SerializeField]
        private Image weaponIcon;

        protected override void Action(PlayerController player)
        {
            var weaponPupUp = default(CanvasGroup);

            var currentWeapon = player.CurrentWeapons;

            // True when the player is not controlled by the local player. That branch only
            // changes state and skips the local pop-up and coins.
            var notMyPlayer = !player.IsControlledByLocalPlayer;

            if (notMyPlayer)
            {
                this.Animator.SetTrigger("Revert");
                this.GiveWeapon(player);
                return;
            }

            // Coins are added only on the collecting player's own client, so the prize is not paid
            // again on other clients.
            if (currentWeapon.Second != PlayerItemType.None)
            {
                int prize = GameValues.PickUpPrize();
                this.coinzAmount.text = "+" + prize;
                DeadlyRun.Core.Players.Profile.Wallet.AddCurrency(CurrencyType.CoinZ, prize, Analytics.CurrencyItemType.PickUp, "_");
                weaponPupUp = this.coinzPopUp;
                this.Animator.SetTrigger("CoinZ");
            }
            else
            {
                // The weapon given is used to look up the icon, so a random pick shows the right
                // sprite.
                var pickedWeaponType = this.GiveWeapon(player);
                weaponPupUp = this.weaponPopUp;
                this.Animator.SetTrigger("Weapon");

                this.weaponIcon.sprite = WeaponsInfo.Instance.GetWeaponByType(pickedWeaponType).Image;
            }

            // The pop-up is shown at once and hidden after one second.
            weaponPupUp.gameObject.SetActive(true);
            DOVirtual.DelayedCall(
                1,
                () =>
                {
                    // ReSharper disable once AccessToModifiedClosure
                    weaponPupUp.gameObject.SetActive(false);
                }
            );
        }

        /// <summary>
        /// Returns the type that was given. playerItemType is used only when RandomWeapon is false.
        /// </summary>
        private PlayerItemType GiveWeapon(PlayerController player)
        {
            if (this.RandomWeapon)
            {
                return player.AddRandomWeapon();
            }

            player.AddWeapon(this.playerItemType);
            return this.playerItemType;
        }
    }
}
