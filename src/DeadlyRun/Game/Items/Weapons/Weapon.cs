/*
 * Base for items that hit players: subclasses must handle hits and contact, and continuous contact
 * does nothing by default.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
	public abstract class Weapon : PlayerItem
	{
		public abstract void OnHittedWith(PlayerController player);
		public abstract void OnInteractWithPlayer(PlayerController player);

		public virtual void OnContinuousInteractWithPlayer(PlayerController player) {}
	}
}
