/*
 * Feeds the sprite's X scale to the tiling material's RepeatX every frame, so the texture repeats
 * instead of stretching.
 */
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TilingSprite : MonoBehaviour
{
	public bool TileX;
	public bool TileY;
	public bool RoundUp;
	public float RoundStep = 1;
	
	[SerializeField] private Material tilingMaterial;
	
	private void Start ()
	{
		
	}
	
	private void Update ()
	{
		if (TileX)
		{
			var xScale = transform.localScale.x;
			if (RoundUp)
			{
				// Rounds to the nearest multiple of RoundStep, which must be nonzero: a scale of
				// 2.3 with step 0.5 gives 4.6, then 5, then 2.5.
				var value = xScale / RoundStep;
				value = Mathf.Round(value);
				xScale = value * RoundStep;
			}
			tilingMaterial.SetFloat("RepeatX", xScale);
		}
	}

    /// <summary>
    /// Calls are compiled out unless UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void Renew()
    {
        Update();
    }
}
