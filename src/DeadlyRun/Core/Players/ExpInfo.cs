namespace DeadlyRun.Core.Players
{
	/// <summary>
	/// Experience with the totals that bound the current level.
	/// </summary>
	public class ExpInfo
	{
		public int ExpValue { get; }
		public int CurrentLevelExp { get; }
		public int NextLevelExp { get; }
		public int Level { get; }

		public ExpInfo(int expValue, int currentLevelExp, int nextLevelExp, int level)
		{
			ExpValue = expValue;
			CurrentLevelExp = currentLevelExp;
			NextLevelExp = nextLevelExp;
			Level = level;
		}
	}
}
