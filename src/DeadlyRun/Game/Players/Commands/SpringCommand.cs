/*
 * Launches the player with a given force: x sets the jump's horizontal speed, and y is applied
 * upward only if the jump state was accepted.
 */
namespace DeadlyRun.Game.Players.Commands
{
	using States;

	using System;
	using UnityEngine;

	[Serializable]
	public class SpringCommand : Command
	{
		Vector3 force;

		public SpringCommand(Vector2 force)
		{
			this.force = force;
		}

		public override void ApplyTo(PlayerController player)
		{
			if(player.TrySetCurrentState(PlayerState.Jump(force.x, false, true)))
			{
				player.ApplyForce(new Vector2(0, force.y));
			}
		}
	}
}
