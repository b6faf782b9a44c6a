/*
 * Pops up a quest description with two highlight colours injected as hex strings, then closes
 * itself after four seconds.
 */
using System;
using DeadlyRun.Quests;
using DeadlyRun.UI.Components;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Quests
{
    public class QuestPopUpWindow : Window
    {
        [SerializeField, EditorAssigned] private Text text;
        [SerializeField, EditorAssigned] private Color32 firstHighlightColor;
        [SerializeField, EditorAssigned] private Color32 secondHighlightColor;

        public void Init(Quest quest, Transform canvas)
        {
            transform.SetParent(canvas,false);
            // Formats colours as lowercase #rrggbbaa; for example, (255, 0, 0, 255) becomes
            // "#ff0000ff".
            var firstHighlightColorHex = String.Format("#{0:x2}{1:x2}{2:x2}{3:x2}",firstHighlightColor.r,firstHighlightColor.g,firstHighlightColor.b,firstHighlightColor.a);
            var secondHighlightColorHex = String.Format("#{0:x2}{1:x2}{2:x2}{3:x2}",secondHighlightColor.r,secondHighlightColor.g,secondHighlightColor.b,secondHighlightColor.a);
            // Argument order is N, first colour, second parameter, second colour, matching the
            // description's placeholders.
            text.text = L10n.LocalizeFormat(quest.FullDescription, quest.N, firstHighlightColorHex, quest.SecondParam, secondHighlightColorHex);
            Show();
            // Passing true makes DOTween ignore the time scale, so the popup closes after four
            // real seconds even when the game is paused.
            DOVirtual.DelayedCall(4f, Close, true);
        }
    }
}
