namespace DeadlyRun.Core.Players
{
	/// <summary>
	/// Experience and the level it makes.
	/// </summary>
	public class ExpInfo
	{
		public int ExpValue { get; }
		public int Level { get; }

		public ExpInfo(int expValue, int currentLevelExp, int nextLevelExp, int level)
		{
			ExpValue = expValue;
			Level = level;
		}
	}
}
