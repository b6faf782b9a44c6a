/*
 * Asks a cloud function named IsOnline whether the player with a given PlayFab ID is online, and
 * reports the answer as a bool through a callback. The constructor stores the ID, the parameters
 * property sends it under the key PlayFabID, and the answer is read from the returned Value entry.
 */
using System.Collections.Generic;
using UnityEngine;
using DeadlyRun.PlayFabIntegration.CloudCommands;
using DeadlyRun.Utils;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
	public sealed class CheckOnlineCommand : CloudCommandBase
	{
		private string playFabID;

		protected override string functionName 
		{ 
			get { return "IsOnline"; }
		}

		protected override Dictionary<string, string> parameters
        {
            get
            {
                return new Dictionary<string, string>
                {
					{ "PlayFabID", playFabID}
                };
            }
        }

        protected override List<string> returnedValues
        {
            get
            {
                return new List<string>
                {
					"Value"
                };
            }
        }

		public CheckOnlineCommand(string PlayFabID)
		{
			playFabID = PlayFabID;
		}

		/// <summary>
		/// Checking the local player needs no server round trip, so the callback fires at once with
		/// true.
		/// </summary>
		public void Execute(System.Action<bool> callback)
		{
			if (playFabID == PlayFabManager.Instance.PlayFabId)
			{
				callback(true);
			}
			else
			{
				Execute(x =>
					{
						// A failed call (null), missing, null or unparsable "Value" all count as
						// offline; TryParse accepts only "true"/"false", case-insensitive.
						bool result = false;
						if (x != null && x.ContainsKey("Value"))
						{
							var value = x["Value"];
							if (value != null)
							{
								bool.TryParse(value, out result);
							}
						}
						callback(result);
					},
					false);
			}
		}
	}
}
