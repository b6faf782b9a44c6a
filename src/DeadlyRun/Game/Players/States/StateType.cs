/*
 * Player state kinds; NoneState is the enum's zero default.
 */
namespace DeadlyRun.Game.Players.States
{
	public enum StateType
	{
		NoneState,
		PrepareState,
		RunState,
		JumpState,
		FallState,
		HangState,
		DanceState,
		Disabled,
		FinishState
	}
}
