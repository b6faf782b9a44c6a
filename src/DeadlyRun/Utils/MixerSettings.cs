/*
 * Holds the music source, the track list and a fade factor. PlayNextMusic advances the track index
 * and plays it. ApplySettings sets the music volume to musicVolume times fade and mutes sources
 * from the profile settings. FadeTo tweens fade and writes the volume on every step.
 */
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Utils
{
    /// <summary>
    /// The game's two volumes: music (one source playing the tracks in turn, faded with the screen)
    /// and sound effects (every other AudioSource), switched by Profile.Settings.
    /// </summary>
    public class MixerSettings : GameGlobalMonoBehaviour<MixerSettings>
    {
        [SerializeField, EditorAssigned]
        private AudioSource music;

        [SerializeField, EditorAssigned]
        private List<AudioClip> tracks;

        [SerializeField]
        private float musicVolume = 1f;

        /// <summary>
        /// Runs from 0 to 1 and multiplies musicVolume; ApplySettings keeps it, so a faded-out
        /// track stays silent.
        /// </summary>
        private float fade = 1f;
        /// <summary>
        /// -1 means nothing has played yet, so the first PlayNextMusic picks index 0.
        /// </summary>
        private int track = -1;
        private Tween fadeTween;

        public void ApplySettings()
        {
            music.mute = !Profile.Settings.MusicEnabled;
            music.volume = musicVolume * fade;

            // Covers only the sources that exist at the time of the call; sources created later
            // keep their own mute state until the next call.
            foreach (var source in FindObjectsOfType<AudioSource>())
            {
                if (source != music)
                {
                    source.mute = !Profile.Settings.SfxEnabled;
                }
            }
        }

        /// <summary>
        /// Starts the first track, or goes on with the current one.
        /// </summary>
        public void StartMusic()
        {
            if (track < 0 || !music.isPlaying)
            {
                PlayNextMusic();
            }
            else
            {
                ApplySettings();
            }
        }

        public void PlayNextMusic()
        {
            // With no tracks, the current clip is replayed.
            if (tracks.Count > 0)
            {
                // Wraps around: with 3 tracks the index goes 0, 1, 2, 0.
                track = (track + 1) % tracks.Count;
                music.clip = tracks[track];
            }
            music.loop = true;
            music.Play();
            ApplySettings();
        }

        public void FadeIn(int seconds)
        {
            FadeTo(1f, seconds);
        }

        public void FadeOut(int seconds)
        {
            FadeTo(0f, seconds);
        }

        private void FadeTo(float value, int seconds)
        {
            // Kills a running fade so that two tweens never write fade at the same time.
            fadeTween?.Kill();
            fadeTween = DOTween.To(() => fade, v =>
            {
                fade = v;
                music.volume = musicVolume * fade;
            }, value, seconds);
        }
    }
}
