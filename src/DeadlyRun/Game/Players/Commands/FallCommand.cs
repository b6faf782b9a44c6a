using System;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Game.Players.Commands
{
	/// <summary>
	/// Knocks the player down, ending its active items as caused by the fall. isObstacleCaused
	/// tells a hurdle from a weapon.
	/// </summary>
	[Serializable]
	public class FallCommand : Command
	{
		readonly bool isObstacleCaused;

		public FallCommand(bool isObstacleCaused)
		{
			this.isObstacleCaused = isObstacleCaused;
		}

		public override void ApplyTo(PlayerController player)
		{
			player.ResetActiveItems(true);
			player.TrySetCurrentState(new FallState(isObstacleCaused));
		}
	}
}
