using System;

namespace DeadlyRun.Game.Players.Commands
{
	/// <summary>
	/// An order to a player (from input, a bot, an item or the level); active items may replace it
	/// before it is applied.
	/// </summary>
	[Serializable]
	public abstract class Command
	{
		public abstract void ApplyTo(PlayerController player);
	}
}
