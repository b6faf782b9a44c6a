using DeadlyRun.Configs;
using DeadlyRun.Game.Players.Commands;
using UnityEngine;

namespace DeadlyRun.Game.Players.States
{
	public class NoneState : PlayerState
	{
		public override StateType StateType => StateType.NoneState;
	}

	/// <summary>
	/// Standing on the start line until the race starts.
	/// </summary>
	public class PrepareState : PlayerState
	{
		public override StateType StateType => StateType.PrepareState;

		public override void StartState(PlayerController player)
		{
			player.Animator.Prepare();
		}
	}

	public class RunState : PlayerState
	{
		private float horizontalSpeed;

		public override StateType StateType => StateType.RunState;
		public override float HorizontalSpeed => horizontalSpeed;

		public override void StartState(PlayerController player)
		{
			player.Animator.Run();
		}

		public override void Update(PlayerController player)
		{
			player.MoveUpdate();
			horizontalSpeed = player.AvHorizontalSpeed;
		}
	}

	/// <summary>
	/// In the air at a fixed ground speed. The player's own jump keeps pushing up while it is held,
	/// until its force has grown from Jump to LongJump; landing ends the state.
	/// </summary>
	public class JumpState : PlayerState
	{
		private readonly float startSpeed;
		private readonly bool byPlayer;
		private readonly bool noDouble;
		private float horizontalSpeed;
		private float startMultiplier = 1f;
		private float pushedForce;
		private bool forceEnded;

		public JumpState(float horizontalSpeed, bool byPlayer, bool noDouble)
		{
			startSpeed = this.horizontalSpeed = horizontalSpeed;
			this.byPlayer = byPlayer;
			this.noDouble = noDouble;
		}

		public override StateType StateType => StateType.JumpState;
		public override float HorizontalSpeed => horizontalSpeed;

		public override void StartState(PlayerController player)
		{
			startMultiplier = player.SpeedMultiplier;
			forceEnded = !byPlayer;
			if (byPlayer)
			{
				player.MakeJump(noDouble);
			}
			player.Animator.Jump();
		}

		public override void Update(PlayerController player)
		{
			player.TranslateX(horizontalSpeed);
			if (forceEnded)
			{
				return;
			}
			if (player.Values.GetBase(PlayerParam.Jump) + pushedForce >= player.Values.Get(PlayerParam.LongJump))
			{
				forceEnded = true;
				return;
			}
			player.ContinueJump();
			pushedForce += player.Values.Get(PlayerParam.Jump) * Time.deltaTime;
		}

		public override bool EndState(PlayerController player)
		{
			player.Animator.EndJump();
			return true;
		}

		/// <summary>
		/// Stops the held push; the jump goes on under gravity.
		/// </summary>
		public void EndForce()
		{
			forceEnded = true;
		}

		/// <summary>
		/// Rescales the ground speed when the player's speed multiplier changes mid-air.
		/// </summary>
		public void ChangeHorizontalVelocityBy(float multiplier)
		{
			horizontalSpeed = startSpeed * multiplier / startMultiplier;
		}
	}

	/// <summary>
	/// Knocked down: the player lies for its recovery time, then stands up and runs on.
	/// </summary>
	public class FallState : PlayerState
	{
		private float recoverAt;
		private bool recovered;

		public FallState(bool isObstacleCaused)
		{
			IsObstacleCaused = isObstacleCaused;
		}

		public bool IsObstacleCaused { get; }

		public override StateType StateType => StateType.FallState;

		public override void StartState(PlayerController player)
		{
			recoverAt = Time.time + player.Values.Get(PlayerParam.RecoveryTime);
			player.Animator.Fall();
		}

		public override void Update(PlayerController player)
		{
			if (recovered || Time.time < recoverAt)
			{
				return;
			}
			recovered = true;
			player.Animator.StandUp();
			player.HandleCommand(new RunCommand());
		}
	}

	/// <summary>
	/// Held by a UFO's ray.
	/// </summary>
	public class HangState : PlayerState
	{
		public override StateType StateType => StateType.HangState;
	}

	public class DanceState : PlayerState
	{
		public override StateType StateType => StateType.DanceState;

		public override void StartState(PlayerController player)
		{
			player.Animator.Dance();
		}
	}

	/// <summary>
	/// Out of the player's control (respawning, carried away); left only by a command from outside.
	/// </summary>
	public class DisabledState : PlayerState
	{
		public override StateType StateType => StateType.Disabled;
	}

	/// <summary>
	/// Over the finish line, for good: a stopping finish halts the player, otherwise it runs on.
	/// </summary>
	public class FinishState : PlayerState
	{
		public bool shouldStop = true;
		private float horizontalSpeed;

		public override StateType StateType => StateType.FinishState;
		public override float HorizontalSpeed => horizontalSpeed;

		public override void Update(PlayerController player)
		{
			if (shouldStop)
			{
				return;
			}
			player.MoveUpdate();
			horizontalSpeed = player.AvHorizontalSpeed;
		}

		public override bool EndState(PlayerController player)
		{
			return false;
		}
	}
}
