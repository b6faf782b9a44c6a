using System;
using System.Collections.Generic;

namespace DeadlyRun.Game.Players.Modifiers
{
	/// <summary>
	/// Scales the player's ground speed while applied; several multiply together.
	/// </summary>
	[Serializable]
	public class SpeedModifier : Modifier
	{
		public float Multiplier = 1f;

		public static float CalculateTotalMultiplier(IEnumerable<SpeedModifier> modifiers, float multiplier)
		{
			foreach (var modifier in modifiers)
			{
				multiplier *= modifier.Multiplier;
			}
			return multiplier;
		}
	}
}
