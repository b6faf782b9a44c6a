using DG.Tweening;
using UnityEngine;

namespace Gameplay.Appear
{
    /// <summary>
    /// A panel that slides in from the side when shown and slides back out, then is destroyed, on
    /// Remove.
    /// </summary>
    public class SideAppear : MonoBehaviour
    {
        [SerializeField] private float offset = 1000f;
        [SerializeField] private float duration = 0.4f;

        private void Start()
        {
            transform.DOLocalMoveX(offset, duration).From().SetRelative();
        }

        public void Remove()
        {
            transform.DOKill(true);
            transform.DOLocalMoveX(offset, duration).SetRelative().OnComplete(() => Destroy(gameObject));
        }
    }
}
