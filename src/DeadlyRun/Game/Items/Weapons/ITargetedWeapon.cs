using System;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
	/// <summary>
	/// A weapon coming at one player from off screen, so that player is warned until it shows up
	/// or can no longer hurt.
	/// </summary>
	public interface ITargetedWeapon : IDamagingWeapon
	{
		event Action BecameVisible;
		event Action BecameNotDangerous;
		Vector3 Position { get; }
	}
}
