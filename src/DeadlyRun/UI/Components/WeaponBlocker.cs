/*
 * Removes a weapon lock overlay: the popup slides up 200 units over 1 s and then destroys this
 * object, while the CanvasGroup fades out.
 */
using DeadlyRun.Tools;
using DG.Tweening;

namespace DeadlyRun.UI.Components
{
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class WeaponBlocker : MonoBehaviour
	{
		[EditorAssigned]
		[SerializeField]
		private GameObject popUp;

		[SerializeField]
		[EditorAssigned]
		private Image chainA;

		[SerializeField]
		[EditorAssigned]
		private Image chainB;
		
		public void Remove()
		{
			var cg = GetComponent<CanvasGroup>();
			popUp.transform.DOLocalMoveY(popUp.transform.localPosition.y + 200, 1).OnComplete(() => Destroy(gameObject));

		    // The fade ends at 0.6 s, so the blocker is invisible for the last 0.4 s before
		    // Destroy.
		    DOTween.To(() => cg.alpha,
		        alpha => cg.alpha = alpha,
		        0,
		        0.6f)
		        .SetEase(Ease.OutExpo);
        }
	}
}
