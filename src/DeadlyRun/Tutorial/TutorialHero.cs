using UnityEngine;

namespace DeadlyRun.Tutorial
{
    /// <summary>
    /// The character who speaks in tutorial hints; its panel turns it to face left or right.
    /// </summary>
    public class TutorialHero : MonoBehaviour
    {
        public enum Aligment
        {
            Nevermind,
            Left,
            Right
        }
    }
}
