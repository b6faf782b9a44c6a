/*
 * Holds the offset, scale, rotation and bone index for an object attached to a bone.
 */
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class BoneAttachment : MonoBehaviour
    {
        public Vector3 offset;
        public Vector3 scale;
        public Quaternion rotation;
        public int boneId;
        public bool HidesSkin;
    }
}
