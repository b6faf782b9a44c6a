/*
 * Gives temporary immortality: on use it replaces any modifier already on the player, starts a
 * looping blink tween and schedules ForceFinish after the player's ImmortalityDuration.
 * ForceFinish undoes these steps, and while it is active a fall is replaced.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using DG.Tweening;

namespace DeadlyRun.Game.Items.PlayerItems
{
	public class ImmortalModifier : PlayerItem
	{
		PlayerController owner;
		Tweener tweener;
		Tween finishCall;

		public override PlayerItemType Type { get { return PlayerItemType.ImmortalModfier; } }

		public override void InternalUse(PlayerController player)
		{
			owner = player;
			if (player.HasItem(Type))
			{
				// Finishing the old modifier first stops its tweens and removes it, so a second
				// pickup restarts the full duration instead of stacking.
				player.GetActiveItem(Type).ForceFinish(false);
			}
			player.AddActiveItem(this);
			// Tweens from 1 down to Alpha, 0.3, over 0.25 s and yoyos forever until ForceFinish
			// kills it.
			tweener = DOTween.To(() => 1, player.Animator.UpdateBlinking, Alpha, 0.25f).SetLoops(-1, LoopType.Yoyo);
			var immortalityDuration = player.Values.Get(PlayerParam.ImmortalityDuration);
			finishCall = DOVirtual.DelayedCall(immortalityDuration, () =>
			{
				ForceFinish(false);
			});
		}

		public override void ForceFinish(bool causedByFall)
		{
			owner.SetShield(false);
			tweener.Kill();
			// Killing the pending delayed call stops an early finish from running ForceFinish a
			// second time on a destroyed object.
			finishCall.Kill();
			owner.Animator.StopBlink();
			owner.RemoveActiveItem(this);
			Destroy(gameObject);
		}

		public override Command ProcessCommand(Command original)
		{
			if (original is FallCommand)
			{
				// A fall becomes a RunCommand when the owner is Disabled or hanging, and is
				// replaced by null otherwise.
				Command command = null;
				if (owner.CurrentState.StateType == StateType.Disabled ||
				    owner.CurrentState.StateType == StateType.HangState)
				{
					command = new RunCommand();
				}

				return command;
			}

			return original;
		}

		public const float Alpha = 0.3f;
	}
}
