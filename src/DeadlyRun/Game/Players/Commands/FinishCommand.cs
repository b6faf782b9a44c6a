/*
 * Finishes a player's race after a delay that grows with place, switching to a finish state and
 * playing the finish animation when the player should stop.
 */
using DeadlyRun.Game.Players.States;
using DG.Tweening;
using System;
using UnityEngine;
using Random = UnityEngine.Random;


namespace DeadlyRun.Game.Players.Commands
{
	[Serializable]
	public class FinishCommand : Command
	{
		readonly bool shouldStop;

		readonly int place;

		public FinishCommand(int place, bool shouldStop)
		{
			this.place = place;
			this.shouldStop = shouldStop;
		}

		public override void ApplyTo(PlayerController player)
		{
			// Place 1 finishes at once; place 3 waits 2 × 0.25–0.35, so 0.5–0.7 seconds.
			float delay = (this.place - 1)*(0.25f + Random.value*0.1f);
			DOVirtual.DelayedCall(delay, () =>
			{
				FinishState finishState = PlayerState.Create(StateType.FinishState) as FinishState;
				finishState.shouldStop = shouldStop;
				player.TrySetCurrentState(finishState);

					if(shouldStop) 
						player.Animator.Finish(this.place);

			});
			player.ResetActiveItems(false);
		}
	}
}
