/*
 * Start and end of a jump: the start jumps at 90% of horizontal speed when jumping is allowed, and
 * the end calls EndForce only while a jump state is active.
 */
namespace DeadlyRun.Game.Players.Commands
{
	using States;

	using System;
	using UnityEngine;

	[Serializable]
	public class JumpBeginCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			if(!player.CanJump) return;

			player.TrySetCurrentState(PlayerState.Jump(player.CurrentHorizontalSpeed * 0.9f, true));
		}
	}

	[Serializable]
	public class JumpEndCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			JumpState jump = player.CurrentState as JumpState;

			if(jump == null) return;

			jump.EndForce();
		}
	}
}
