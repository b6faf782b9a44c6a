using System;
using DeadlyRun.Game.Items.PlayerItems;

namespace DeadlyRun.Game.Items.Weapons
{
	/// <summary>
	/// A weapon that reports its hits: killer's view id, victim's view id, weapon.
	/// </summary>
	public interface IDamagingWeapon
	{
		event Action<int, int, PlayerItemType> HitPlayer;
	}
}
