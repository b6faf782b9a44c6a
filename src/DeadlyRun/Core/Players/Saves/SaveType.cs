/*
 * Lists the kinds of saved data. ToKey turns a type into its lowercase enum name, so Inventory
 * becomes "inventory", and that name is the PlayerPrefs key. DefaultSave builds a fresh default
 * object for each type.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players.Data;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Tutorial;

namespace DeadlyRun.Core.Players.Saves
{
	public enum SaveType
	{
		Costume,
		Exp,
		PlayerData,
		Tutorial,
		Wallet,
		Inventory,
		Config,
		Quests,
		Clothes
	}

	public static class SaveTypeExtensions
	{
		public static string ToKey(this SaveType type)
		{
			return type.ToString().ToLower();
		}

		/// <summary>
		/// Types without a case, such as Clothes, reach the default branch and throw
		/// ArgumentOutOfRangeException, which LoadLocal does not catch.
		/// </summary>
		public static ISaveable DefaultSave(this SaveType type)
		{
			switch (type)
			{
				case SaveType.Costume:
					return new CostumeSave();
				case SaveType.Exp:
					return new ExpSave();
				case SaveType.PlayerData:
					return new PlayerDataSave();
				case SaveType.Tutorial:
					return new TutorialSave();
				case SaveType.Wallet:
					return new WalletSave();
				case SaveType.Inventory:
					return new InventorySave();
				case SaveType.Config:
					return new ConfigSave();
				case SaveType.Quests:
					return new PlayerQuestsSave();
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
