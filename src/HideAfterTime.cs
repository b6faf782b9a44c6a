/*
 * Fades this sprite out over 1 s after Delay seconds, then destroys its GameObject.
 */
using DG.Tweening;
using UnityEngine;

public class HideAfterTime : MonoBehaviour
{
	public float Delay;
	
	private void Start()
	{
		GetComponent<SpriteRenderer>().DOFade(0, 1).SetEase(Ease.InOutSine).SetDelay(Delay).OnComplete(() => Destroy(gameObject));
	}
}
