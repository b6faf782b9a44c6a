using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;

namespace DeadlyRun.Game.Items.PlayerItems
{
	/// <summary>
	/// Something a player uses or wears for a while; while active it may replace the commands
	/// given to its player.
	/// </summary>
	public interface IPlayerItem
	{
		PlayerItemType Type { get; }

		void Use(PlayerController player);

		/// <summary>
		/// Ends the item early; causedByFall tells a knock-down from other endings.
		/// </summary>
		void ForceFinish(bool causedByFall);

		/// <summary>
		/// The command to apply instead of the given one, or null to drop it.
		/// </summary>
		Command ProcessCommand(Command command);
	}
}
