using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI
{
    /// <summary>
    /// A button that pops in when shown and shrinks away when hidden.
    /// </summary>
    public class HidingButton : MonoBehaviour
    {
        private const float Duration = 0.2f;

        public void Show()
        {
            transform.DOKill();
            gameObject.SetActive(true);
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, Duration).SetEase(Ease.OutBack);
        }

        public void Hide()
        {
            transform.DOKill();
            transform.DOScale(Vector3.zero, Duration).OnComplete(() => gameObject.SetActive(false));
        }
    }
}
