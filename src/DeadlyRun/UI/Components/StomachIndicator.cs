/*
 * Mirrors a player's stomach fullness on a liquid gauge. Subscribe keeps the Stomach, hooks its
 * change event and derives a per-unit height from the liquid sprite's bounds and the stomach
 * capacity. Each change tweens the fill amount and the edge position and shakes the content.
 * OnDestroy unhooks the event through the stored stomach, so it relies on Subscribe having run.
 */
namespace DeadlyRun.UI.Components
{
	using DeadlyRun.Game.Players;
	using DG.Tweening;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class StomachIndicator : MonoBehaviour
	{
		[EditorAssigned]
		[SerializeField]
		private Image liquid;

		[EditorAssigned]
		[SerializeField]
		private Image liquidEdge;

		[SerializeField]
		[EditorAssigned]
		private Transform content;

		private float minY;
		private float step;

		private Stomach stomach;

		public void Subscribe(PlayerController player)
		{
			stomach = player.Stomach;
			stomach.StomachFullnessChanged += OnStomachFullnessChanged;

			var bounds = liquid.sprite.bounds;
			minY = bounds.min.y;
			// For example, bounds from -1 to 1 with Capacity 4 give step 0.5, so fullness 3 puts
			// the edge at y = -1 + 1.5 = 0.5.
			step = (bounds.max.y - bounds.min.y)/stomach.Capacity;
		}
		
		private void OnStomachFullnessChanged(int fullness)
		{
			var ease = Ease.OutCubic;

			// Fill is the fraction fullness / Capacity, e.g. 3/4 = 0.75, eased over 1 s.
			DOTween.To(() => liquid.fillAmount,
					value => liquid.fillAmount = value,
					(float) fullness / stomach.Capacity, 1)
				.SetEase(ease);

			var y = minY + step * fullness;

			var anchoredPosition = liquidEdge.GetComponent<RectTransform>().anchoredPosition;
			var x = anchoredPosition.x;

			liquidEdge.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
			// anchoredPosition is a copy taken before the edge was moved, so the getter yields the
			// old y and the tween runs from old to new.
			DOTween.To(() => anchoredPosition.y,
					value => liquidEdge.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, value),
					y, 1)
				.SetEase(ease);

			// Completes any running shake first, so rotations don't pile up.
			content.DOComplete();
			content.DOShakeRotation(1.2f, Vector3.forward * 6, 5, 90);
		}

		public void OnDestroy()
		{
			stomach.StomachFullnessChanged -= OnStomachFullnessChanged;
		}
	}
}
