using System;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Game.Players.Commands
{
	/// <summary>
	/// Takes the player out of control until another command sets it running again.
	/// </summary>
	[Serializable]
	public class DisableCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			player.TrySetCurrentState(PlayerState.Create(StateType.Disabled));
		}
	}
}
