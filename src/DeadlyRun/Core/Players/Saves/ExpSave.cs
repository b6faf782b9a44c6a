/*
 * Serializable experience record: experience points, whether the level reward was given, and plays
 * on the current stage. ForCloud returns the same object.
 */
using System;
using DeadlyRun.Utils;

namespace DeadlyRun.Core.Players.Saves
{
	[Serializable]
	public class ExpSave : ISaveable<ExpSave>
	{
		public int Exp;
		public bool RewardedForLevel;
		public int PlaysOnCurrentStage;
		public SaveType Type => SaveType.Exp;
		
		public ISaveable ForCloud()
		{
			return this;
		}

		public ExpSave(int exp, bool rewardedForLevel, int playsOnCurrentStage)
		{
			Exp = exp;
			RewardedForLevel = rewardedForLevel;
			PlaysOnCurrentStage = playsOnCurrentStage;
		}

		/// <summary>
		/// A fresh record starts with 0 exp and the reward already marked as given;
		/// PlaysOnCurrentStage stays 0.
		/// </summary>
		public ExpSave()
		{
			Exp = 0;
			RewardedForLevel = true;
		}

		public override string ToString()
		{
			return $"Type: {Type}, Exp: {Exp}, RewardedForLevel: {RewardedForLevel}";
		}
	}
}
