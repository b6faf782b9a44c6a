/*
 * Switches the player to a new run state only when not already running, so a current run state is
 * kept.
 */
using System;
using DeadlyRun.Game.Players.States;



namespace DeadlyRun.Game.Players.Commands
{
	[Serializable]
	public class RunCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			if(player.CurrentState.StateType != StateType.RunState)
			{
				player.TrySetCurrentState(PlayerState.Create(StateType.RunState));
			}
		}
	}
}
