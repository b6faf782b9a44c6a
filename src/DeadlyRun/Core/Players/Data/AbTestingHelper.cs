
/*
 * Answers an A/B test question from the profile's custom dimension.
 */
namespace DeadlyRun.Core.Players.Data
{
	public class AbTestingHelper
	{
		public static bool IsArenaButtonAboveRace()
		{
			return Profile.Data.ABCustomDimension > 7;
		}
	}
}
