/*
 * Declares the VACUUM_CLEANER item; calling InternalUse throws NotSupportedException.
 */
using System;
using DeadlyRun.Game.Players;

namespace DeadlyRun.Game.Items.PlayerItems
{
	public class VacuumCleanerItem : PlayerItem
	{
		public override PlayerItemType Type { get { return PlayerItemType.VACUUM_CLEANER; } }

		public override void InternalUse(PlayerController player)
		{
			throw new NotSupportedException();
		}
	}
}
