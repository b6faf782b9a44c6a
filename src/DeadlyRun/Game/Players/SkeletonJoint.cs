/*
 * Shows or hides one assigned skin object for a skeleton joint, so its visual can be hidden and
 * later brought back.
 */
using DeadlyRun.Configs;
using DeadlyRun.Tools;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Game.Players
{
    public class SkeletonJoint : MonoBehaviour
    {
        public void HideSkin()
        {
            // Does nothing if no skin is assigned.
            skin?.SetActive(false);
        }

        public void RestoreSkin()
        {
            skin?.SetActive(true);
        }
        
        [SerializeField] [UsedImplicitly] [EditorAssigned]
        private GameObject skin;
    }
}
