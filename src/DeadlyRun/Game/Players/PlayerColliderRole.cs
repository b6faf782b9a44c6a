using System;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// What a player's collider stands for; level items react only to the roles in their mask.
	/// </summary>
	[Flags]
	public enum PlayerColliderRole
	{
		None = 0,
		Body = 1
	}
}
