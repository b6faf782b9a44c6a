using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// The disco ball's music on the user's screen: it plays until the dance time given to it has
    /// passed, and each later ball adds its time.
    /// </summary>
    public class DiscoSound : MonoBehaviour
    {
        [SerializeField] private AudioSource music;

        private float stopTime;

        public void PlayFor(float duration)
        {
            stopTime = Mathf.Max(stopTime, Time.time) + duration;
            if (!music.isPlaying)
            {
                music.Play();
            }
        }

        private void Update()
        {
            if (music.isPlaying && Time.time >= stopTime)
            {
                music.Stop();
            }
        }

        private void OnDisable()
        {
            music.Stop();
        }
    }
}
