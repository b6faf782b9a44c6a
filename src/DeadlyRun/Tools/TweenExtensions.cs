using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Tools
{
    public static class TweenExtensions
    {
        public static Tweener DoAlpha(this CanvasGroup group, float alpha, float duration)
        {
            return DOTween.To(() => group.alpha, value => group.alpha = value, alpha, duration).SetId(group);
        }

        /// <summary>
        /// Scales the object up to scale and back to its own size.
        /// </summary>
        public static Tweener DoPunch(this GameObject gameObject, float scale, float duration)
        {
            return gameObject.transform.DOScale(gameObject.transform.localScale * scale, duration / 2)
                .SetLoops(2, LoopType.Yoyo);
        }
    }
}
