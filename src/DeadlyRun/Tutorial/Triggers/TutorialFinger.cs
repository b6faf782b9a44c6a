using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    /// <summary>
    /// The animated finger that shows where to tap (or to hold, for a long tap).
    /// </summary>
    public class TutorialFinger : MonoBehaviour
    {
        public bool alreadyShown;

        [SerializeField] private Animator animator;

        public void Show(bool longTap)
        {
            alreadyShown = true;
            gameObject.SetActive(true);
            animator.SetBool("LongTap", longTap);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
