namespace DeadlyRun.Game.Players.Modifiers
{
	/// <summary>
	/// A lasting change to a player while it is applied (e.g. a slowing hurdle the player is in).
	/// </summary>
	public abstract class Modifier
	{
		public virtual void Apply(PlayerController player)
		{
		}

		/// <summary>
		/// Called each frame while applied.
		/// </summary>
		public virtual void ApplyUpdate(PlayerController player)
		{
		}

		public virtual void Remove(PlayerController player)
		{
		}
	}
}
