using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Tutorial
{
    /// <summary>
    /// A hint from the tutorial hero: a tap shows the next of its pages and, after the last,
    /// completes it. A frozen panel ignores taps until its next Show (the step ends by using the
    /// highlighted control).
    /// A panel kept for the next step is hidden instead of destroyed and shown again by AwakeAgain.
    /// </summary>
    public class TutorialHeroPanel : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Button nextButton;
        [SerializeField] private GameObject background;
        [SerializeField] private TutorialHero hero;

        public event Action OnComplete = () => { };

        public bool DoNotDestroy;

        private List<string> pages = new List<string>();
        private int page;
        private bool frozen;

        private void Awake()
        {
            nextButton.onClick.AddListener(Next);
        }

        public void Show(List<string> texts)
        {
            pages = texts;
            page = 0;
            frozen = false;
            text.text = pages.Count > 0 ? pages[0].Localize() : "";
        }

        private void Next()
        {
            if (frozen)
            {
                return;
            }
            if (++page < pages.Count)
            {
                text.text = pages[page].Localize();
            }
            else
            {
                Complete();
            }
        }

        public void Complete()
        {
            OnComplete();
            if (DoNotDestroy)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void AwakeAgain()
        {
            gameObject.SetActive(true);
        }

        public void Freeze()
        {
            frozen = true;
        }

        public void UnFreeze()
        {
            frozen = false;
        }

        public void ShowBG()
        {
            background.SetActive(true);
        }

        /// <summary>
        /// Hides the dimmed background (the tutorial shade dims the screen instead).
        /// </summary>
        public void HideBG(bool first)
        {
            background.SetActive(false);
        }

        public void FlipHero(TutorialHero.Aligment aligment)
        {
            if (aligment == TutorialHero.Aligment.Nevermind)
            {
                return;
            }
            var scale = hero.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (aligment == TutorialHero.Aligment.Left ? 1 : -1);
            hero.transform.localScale = scale;
        }
    }
}
