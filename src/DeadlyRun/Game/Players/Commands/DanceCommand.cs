using System;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Game.Players.Commands
{
	/// <summary>
	/// Makes the player dance in place instead of the command it replaces (null when the dance
	/// starts by itself). A jump already in the air is not cut short: the dance waits for the
	/// landing, when the landing's run command is replaced in its turn.
	/// </summary>
	[Serializable]
	public class DanceCommand : Command
	{
		public Command Replaced { get; }

		public DanceCommand(Command replaced)
		{
			Replaced = replaced;
		}

		public override void ApplyTo(PlayerController player)
		{
			if (player.CurrentState.StateType == StateType.JumpState && !(Replaced is RunCommand))
			{
				return;
			}
			player.TrySetCurrentState(PlayerState.Create(StateType.DanceState));
		}
	}
}
