/*
 * Destroys this object in Start unless the parent PlayerController is driven by the local player.
 */
using DeadlyRun.Game.Players;
using UnityEngine;

public class HideIfNotMine : MonoBehaviour
{
	private void Start ()
	{
		var controller = GetComponentInParent<PlayerController>();
		
		if (!controller.IsControlledByLocalPlayer)
		{
			Destroy(gameObject);
		}
	}

	private void Update ()
	{
	}
}
