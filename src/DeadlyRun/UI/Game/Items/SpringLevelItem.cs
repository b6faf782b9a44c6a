/*
 * A level item that, on player interaction, plays a randomly picked clip, hands the player a
 * spring command built from Force, then punches its belly transform upward as a bounce.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Tools;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items {
    public class SpringLevelItem : LevelItem {

        public Vector2 Force;

        #region Inspector

        [SerializeField]
        private Transform bellyTransform;

        #endregion

        private AudioSource audioSource;
        [SerializeField]
        private List<AudioClip> audioClips;

        #region Unity Methods

        [UsedImplicitly]
        private void Start() {
            // Interact uses this cached source, so it must run before the first interaction.
            audioSource = GetComponent<AudioSource>();
        }

        #endregion

        #region Overrides of LevelItem

        public override void Interact(PlayerController player) {
            audioSource.clip = audioClips.RandomElement();
            audioSource.Play();
            player.HandleCommand(new SpringCommand(Force));
            // Punch of 0.05 units upward over 0.3 seconds with 10 vibrations.
            bellyTransform.DOPunchPosition(Vector3.up * 0.05f, 0.3f, 10);
        }

        #endregion

    }
}
