/*
 * On Awake, registers this object's transform in the static TutorialShade.TutorialTargets under
 * Target. A later object with the same Target replaces the earlier entry instead of throwing on a
 * duplicate key.
 */
using UnityEngine;

namespace DeadlyRun.Tutorial
{
    public class UiTutorialTaget : MonoBehaviour
    {
        public TutorialShadeTarget Target;

        public void Awake()
        {
            if (TutorialShade.TutorialTargets.ContainsKey(Target))
                TutorialShade.TutorialTargets[Target] = transform;
            else
                TutorialShade.TutorialTargets.Add(Target, transform);
        }
    }
}
