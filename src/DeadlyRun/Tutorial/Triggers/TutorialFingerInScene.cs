/*
 * Bobs a scene finger up and down with DOTween and fades it out when a player leaves its trigger.
 * Awake records the starting height and Start launches the first tween. Each finished tween starts
 * the next one toward the other end, so the loop runs until the tween is killed.
 */
using DeadlyRun.Game.Players;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class TutorialFingerInScene : MonoBehaviour
    {
        [SerializeField] private float offset;
        [SerializeField] private float animationTime;
        [SerializeField] private Ease ease;
        private Tween animationTween;
        private bool isNear;
        private float startPosition;

        [UsedImplicitly]
        private void Awake()
        {
            startPosition = transform.position.y;
        }

        private void Animation()
        {
            // isNear starts false, so the first move goes to startPosition, then to startPosition
            // + offset, alternating. SetUpdate(true) runs the tween on unscaled time, so it keeps
            // moving when timeScale is zero.
            animationTween = transform.DOMoveY(isNear ? offset + startPosition : startPosition, animationTime).SetEase(ease).SetUpdate(true).OnComplete(Animation);
            isNear = !isNear;
        }

        [UsedImplicitly]
        private void Start()
        {
            Animation();
        }

        [UsedImplicitly]
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.GetComponent<PlayerController>())
            {
                animationTween.Kill();
                // The loop is killed first so its OnComplete cannot start another move. The child
                // sprite then fades over 0.2 s before the object is destroyed.
                GetComponentInChildren<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(() => Destroy(gameObject));
            }
        }
    }
}
