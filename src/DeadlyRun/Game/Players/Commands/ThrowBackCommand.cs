/*
 * Plays the throw-back animation, but only while the player is in the run state.
 */
using System;
using DeadlyRun.Game.Players.States;



namespace DeadlyRun.Game.Players.Commands
{
	[Serializable]
	public class ThrowBackCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			if(player.CurrentState.StateType != StateType.RunState)
				return;

			player.Animator.ThrowBack();
		}
	}
}
