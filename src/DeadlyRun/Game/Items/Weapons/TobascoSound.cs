using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// The sound of the sauce bursting into flame.
    /// </summary>
    public class TobascoSound : MonoBehaviour
    {
        [SerializeField] private AudioSource startSound;

        public void PlayStart()
        {
            startSound.Play();
        }
    }
}
