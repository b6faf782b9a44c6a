using UnityEngine;

namespace DeadlyRun.Game.Players.Commands
{
	/// <summary>
	/// The source of a player's commands (the user's input or a bot's brain), polled once per frame
	/// by the player it drives.
	/// </summary>
	public abstract class CommandHandler : MonoBehaviour
	{
		/// <summary>
		/// The command for this frame, or null.
		/// </summary>
		public abstract Command HandleInput();
	}
}
