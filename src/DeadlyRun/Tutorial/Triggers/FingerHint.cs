/*
 * Base class for finger hints. Starting shows the assigned TutorialFinger in normal or long-tap
 * form, FinishTutorial hides it, and neither of them calls End.
 */
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class FingerHint : TutorialTrigger
    {
        [SerializeField] protected TutorialFinger finger;
        [SerializeField] private bool longTap;

        protected override bool timeScale => false;

        protected override void StartTutorial()
        {
            finger.Show(longTap);
        }

        public virtual void FinishTutorial()
        {
            finger.Hide();
        }
    }
}
