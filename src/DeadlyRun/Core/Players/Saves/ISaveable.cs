namespace DeadlyRun.Core.Players.Saves
{
	/// <summary>
	/// A save record; its type names the key it is stored under.
	/// </summary>
	public interface ISaveable
	{
		SaveType Type { get; }

		ISaveable ForCloud();
	}

	public interface ISaveable<T> : ISaveable
	{
	}

	public interface ISaver
	{
		void Save(ISaveable arg, long timestamp);

		T Load<T>(SaveType type, out long timestamp) where T : class, ISaveable;
	}
}
