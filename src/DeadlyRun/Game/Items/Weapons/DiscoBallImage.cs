/*
 * Slides a UI image down from the top of the screen to bottomYPosition over one second, and slides
 * it back up on Hide, deactivating it when that tween completes. Every Show call also plays the
 * sound for the given duration.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    public class DiscoBallImage : MonoBehaviour
    {
        [EditorAssigned] [SerializeField] private DiscoSound sound;

        [SerializeField] [EditorAssigned] private float bottomYPosition;

        private float topYPosition = Screen.height;

        private Tween hiding;

        public void Show(float duration)
        {
            if (!gameObject.activeSelf || hiding.IsActive())
            {
                // DOKill(true) completes any running tween, so a pending hide's OnComplete
                // deactivates the object first. SetActive(true) then turns it back on. If the
                // image is already shown and not hiding, only the sound is extended.
                transform.DOKill(true);
                transform.localPosition = new Vector3(0, topYPosition, 0);
                gameObject.SetActive(true);
                transform.DOLocalMoveY(bottomYPosition, 1);
            }

            sound.PlayFor(duration);
        }

        public void Hide()
        {
            transform.DOKill(true);
            hiding = transform.DOLocalMoveY(topYPosition, 1).OnComplete(() => { gameObject.SetActive(false); });
        }
    }
}
