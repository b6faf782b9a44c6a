/*
 * Stores saveable objects in PlayerPrefs as Base64-encoded BinaryFormatter output, under the
 * lowercase SaveType key. Save only queues an entry, and Update drains the whole queue each frame,
 * writing one entry at a time. Awake deletes all PlayerPrefs whenever the stored version differs
 * from SavesVersion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DeadlyRun.Core.Players.Saves
{
	public class LocalSaver : MonoBehaviour, ISaver
	{
		/// <summary>
		/// Raising this value makes the next Awake delete every stored pref.
		/// </summary>
		public const int SavesVersion = 31;
		public const string VersionKey = "version";
		/// <summary>
		/// There is one timestamp for all types, so Load returns the time of the latest save of any
		/// type.
		/// </summary>
		public const string TimeStampKey = "timestamp"; //timestamp of last save

		public void Save(ISaveable arg, long timestamp)
		{
			_toSave.Add(new SaveStruct(timestamp, arg));
		}

		[UsedImplicitly]
		private void Awake()
		{
			if (!PlayerPrefs.HasKey(VersionKey) || PlayerPrefs.GetInt(VersionKey) != SavesVersion)
			{
				Debug.Log("Old format for saved data, reseting");
				PlayerPrefs.DeleteAll();
				PlayerPrefs.SetInt(VersionKey, SavesVersion);
			}
		}

		[UsedImplicitly]
		public void Update()
		{
			while (_toSave.Count > 0)
			{
				var save = _toSave[0];
				try
				{
					InternalSave(save);
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
				finally
				{
					// The entry is removed even when its save throws, so one bad object never
					// blocks the rest of the queue.
					_toSave.RemoveAt(0);
				}
			}
		}

	
		
		private void InternalSave(SaveStruct saveStruct)
		{
			var ms = new MemoryStream();
			_formatter.Serialize(ms, saveStruct.Obj);
			ms.Position = 0;
			var byteData = ms.GetBuffer();
			var dataStr = Convert.ToBase64String(byteData);

			PlayerPrefs.SetString(saveStruct.Obj.Type.ToKey(), dataStr);
			PlayerPrefs.SetString(TimeStampKey, saveStruct.Timestamp.ToString());
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A missing key returns null with timestamp 0. Decode errors are logged and rethrown to
		/// the caller.
		/// </summary>
		public T Load<T>(SaveType type, out long timestamp) where T : class, ISaveable
		{
			var key = type.ToKey();
			if (!PlayerPrefs.HasKey(key))
			{
				timestamp = 0;
				return default;
			}

			var dataStr = PlayerPrefs.GetString(key);


			try
			{
				var ms = new MemoryStream(Convert.FromBase64String(dataStr));
				var readValue = (T) _formatter.Deserialize(ms);
				timestamp = Convert.ToInt64(PlayerPrefs.GetString(TimeStampKey));
				return readValue;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				throw;
			}
		}

		private readonly List<SaveStruct> _toSave = new List<SaveStruct>();
		private readonly BinaryFormatter _formatter = new BinaryFormatter();

		#region SaveStruct

		private struct SaveStruct
		{
			public long Timestamp;
			public ISaveable Obj;

			public SaveStruct(long timestamp, ISaveable obj)
			{
				Timestamp = timestamp;
				Obj = obj;
			}
		}

		#endregion
	}
}
