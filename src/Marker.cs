/*
 * Debug helper that draws this object's path as line segments.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class Marker : MonoBehaviour
{
	public Color Color = Color.red;
	public float TimeToRemainOnScene = 1f;

	private Vector3 prevPosition;

	private void Awake()
	{
		prevPosition = transform.position;
	}

	public void Update()
	{
		// Each segment joins last frame's position to this one and stays visible for
		// TimeToRemainOnScene seconds.
		Debug.DrawLine(transform.position, prevPosition, Color, TimeToRemainOnScene);
		prevPosition = transform.position;
	}
}
