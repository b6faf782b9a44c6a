/*
 * Stores the sound-effect and music toggles in PlayerPrefs as the integers 1 or 0, reading them
 * fresh on every get.
 */
namespace DeadlyRun.Core.Players
{
    using UnityEngine;

    public class Settings
    {
        private const string settingsSfxenabled = "Settings:SfxEnabled";
        private const string settingsMusicenabled = "Settings:MusicEnabled";

        /// <summary>
        /// Writes true for any toggle that has no stored key, so both start on; a choice already
        /// stored is left as it is.
        /// </summary>
        public void Init()
        {
            if (!PlayerPrefs.HasKey(settingsSfxenabled))
            {
                this.SfxEnabled = true;
            }
            if (!PlayerPrefs.HasKey(settingsMusicenabled))
            {
                this.MusicEnabled = true;
            }
        }

        public bool SfxEnabled
        {
            get
            {
                // A missing key also reads as enabled through the default of 1, and any stored
                // value other than 1 reads as off.
                return PlayerPrefs.GetInt(settingsSfxenabled, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(settingsSfxenabled, value ? 1 : 0);
            }
        }

        public bool MusicEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(settingsMusicenabled, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(settingsMusicenabled, value ? 1 : 0);
            }
        }
    }
}
