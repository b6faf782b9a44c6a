/*
 * Same as the jump start: when allowed, jumps at 90% of horizontal speed, so 10 becomes 9.
 */
namespace DeadlyRun.Game.Players.Commands
{
	using States;

	using UnityEngine;

	public class LongJumpCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			if(!player.CanJump) return;
			
			player.TrySetCurrentState(PlayerState.Jump(player.CurrentHorizontalSpeed * 0.9f, true));
		}
	}
}
