/*
 * Food pick-up whose Action override feeds the player a new Nutrition and plays the eat animation,
 * while PopUp plays the sound fetched in Awake.
 */
using DeadlyRun.Game.Players;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items {
    public class FoodPickUp : PickUp {
        AudioSource audioSource;

        [UsedImplicitly]
        void Awake() {
            audioSource = GetComponent<AudioSource>();
        }

        public void PopUp() {
            audioSource.Play();
        }

        protected override void Action(PlayerController player) {
            player.Consume(new Nutrition());
            player.Animator.Eat();
        }
    }
}
