using System;

namespace DeadlyRun.Game.Players.States
{
	/// <summary>
	/// What a player is doing; the state moves it each frame and decides, in EndState, whether it
	/// may be left for another.
	/// </summary>
	public abstract class PlayerState
	{
		public abstract StateType StateType { get; }

		/// <summary>
		/// Ground speed of the state, as last moved.
		/// </summary>
		public virtual float HorizontalSpeed => 0f;

		public virtual void StartState(PlayerController player)
		{
		}

		public virtual void Update(PlayerController player)
		{
		}

		/// <summary>
		/// Asked before every change of state; false keeps this state.
		/// </summary>
		public virtual bool EndState(PlayerController player)
		{
			return true;
		}

		public static PlayerState Create(StateType type)
		{
			switch (type)
			{
				case StateType.NoneState:
					return new NoneState();
				case StateType.PrepareState:
					return new PrepareState();
				case StateType.RunState:
					return new RunState();
				case StateType.JumpState:
					return new JumpState(0f, false, false);
				case StateType.FallState:
					return new FallState(false);
				case StateType.HangState:
					return new HangState();
				case StateType.DanceState:
					return new DanceState();
				case StateType.Disabled:
					return new DisabledState();
				case StateType.FinishState:
					return new FinishState();
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// A jump at the given ground speed: the player's own (with its jump force, held until
		/// ended) or a launch by something else.
		/// </summary>
		public static PlayerState Jump(float horizontalSpeed, bool byPlayer)
		{
			return Jump(horizontalSpeed, byPlayer, false);
		}

		public static PlayerState Jump(float horizontalSpeed, bool byPlayer, bool noDouble)
		{
			return new JumpState(horizontalSpeed, byPlayer, noDouble);
		}
	}
}
