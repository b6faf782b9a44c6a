/*
 * Asks the player to switch to a newly created hang state; the player may refuse the change.
 */
using System;
using DeadlyRun.Game.Players.States;
using DG.Tweening;
using UnityEngine;


namespace DeadlyRun.Game.Players.Commands
{
	[Serializable]
	internal class HangCommand : Command
	{
		public override void ApplyTo(PlayerController player)
		{
			player.TrySetCurrentState(PlayerState.Create(StateType.HangState));
		}
	}
}
