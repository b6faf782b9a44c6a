/*
 * Global singleton that creates a LocalSaver on a child GameObject in Init and exposes static save
 * and load calls. Save stamps each object with the current time in milliseconds and returns that
 * stamp. Loading falls back to the type's default save with timestamp -1 when nothing is stored or
 * reading throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Tools;
using DeadlyRun.Utils;
using UnityEngine;
using Util;

namespace DeadlyRun.Core.Players.Saves
{
	public class SaveController : GameGlobalMonoBehaviour<SaveController>
	{
		#region Saving

		private ISaver localSaver;

		protected override void Init()
		{
			var localSaverGo = new GameObject("Saver");
			localSaver = localSaverGo.AddComponent<LocalSaver>();
			localSaverGo.gameObject.transform.SetParent(gameObject.transform);
		}

		public static long Save(ISaveable saveable)
		{
			var timestamp = Extensions.currentTimeMillis();
			Instance.localSaver.Save(saveable, timestamp);
			return timestamp;
		}

		#endregion

		#region Loading

		/// <summary>
		/// Completes synchronously and returns only the value, dropping the timestamp.
		/// </summary>
		public static async Task<T> Load<T>(SaveType type) where T : class, ISaveable<T>, new()
		{
			var loadFromLocalSaver = LoadLocal<T>(type);
			return loadFromLocalSaver.Key;
		}


		public static KeyValuePair<T, long> LoadLocal<T>(SaveType type) where T : class, ISaveable<T>, new()
		{
			try
			{
				long timestamp;
				var readValue = Instance.localSaver.Load<T>(type, out timestamp);
				if (readValue == null)
				{
					Debugger.Log($"No value stored of type {typeof(T)}, returning defaults");
					return SaveAndReturn<T>(type);
				}
				else
				{
					return new KeyValuePair<T, long>(readValue, timestamp);
				}
			}
			catch (System.Exception)
			{
				Debugger.Log($"Loading error - default value of {typeof(T)} returned");
				return SaveAndReturn<T>(type);
			}
		}

		/// <summary>
		/// The default comes from SaveType.DefaultSave and is cast to T; the -1 timestamp sets it
		/// apart from a stored value.
		/// </summary>
		private static KeyValuePair<T, long> SaveAndReturn<T>(SaveType type)
			where T : class, ISaveable<T>, new()
		{
			var model = (T) type.DefaultSave();
			return new KeyValuePair<T, long>(model, -1);
		}
		#endregion


	}
}
