/*
 * Calls the PingV2 cloud function with the player's PlayFab ID and device ID, and reads back a
 * Value flag. Execute counts a missing result or missing key as available. Loop pings again after
 * the given delay for as long as the result stays true, and shows the another-device error once it
 * becomes false.
 */
using System.Threading.Tasks;
using DeadlyRun.Utils;
using DG.Tweening;
using System;
using Utils;
using System.Collections.Generic;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
	public sealed class PingVer2Command : CloudCommandBase
	{
		#region Public methods

		public async Task<bool> Execute()
		{
			Dictionary<string, string> result = await ExecuteAsync(false);

			// A null result or no Value gives true. "False" gives false. Text that Boolean.Parse
			// cannot read throws.
			return result == null || !result.ContainsKey("Value") ? true : Boolean.Parse(result["Value"]);
		}

		/// <summary>
		/// Being async void, the caller cannot await it or catch its exceptions; each later round
		/// is scheduled by DOVirtual.DelayedCall.
		/// </summary>
		public async void Loop(float time)
		{
			bool isAvailable = await Execute();
			if (isAvailable)
			{
				DOVirtual.DelayedCall(time, () => Loop(time));
			}
			else
			{
				LoadingErrorWindow.Instance.ShowAnotherDevice();
			}
		}
		#endregion

		#region CloudCommandBase implementation
		protected override string functionName
		{
			get { return "PingV2"; }
		}

		protected override Dictionary<string, string> parameters
		{
			get
			{
				var dataToSend = new Dictionary<string, string>();
				
				// Read from the PlayFabManager instance on each request, so it has to be set
				// before the first ping.
				dataToSend.Add("playFabID", GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);
				dataToSend.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
				return dataToSend;
			}
		}

		protected override List<string> returnedValues
		{
			get
			{
				var values = new List<string>();
				values.Add("Value");
			
				return values;
			}
		}
	#endregion
	}
}
