/*
 * Spawns a copy of the tutorialHeroPanel prefab under the object named TutorialCanvas, shows the
 * text lines on it, and ends the trigger when the panel raises OnComplete.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class TutorialHeroTrigger : TutorialTrigger
    {
        [SerializeField, EditorAssigned] List<string> text;
        [SerializeField, EditorAssigned] private TutorialHeroPanel tutorialHeroPanel;

        protected override void StartTutorial()
        {
            var panel = Instantiate(tutorialHeroPanel);

            // Passing false keeps the panel's local position, rotation and scale relative to the
            // canvas instead of its world placement.
            panel.transform.SetParent(GameObject.Find("TutorialCanvas").transform, false);

            panel.Show(text);

            panel.OnComplete += () => { End(); };
        }
    }
}
