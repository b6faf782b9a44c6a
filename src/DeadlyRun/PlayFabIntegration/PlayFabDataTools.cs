/*
 * Converts between numeric user IDs and PlayFab login names, keeps PlayFab credentials and a
 * Facebook access token in Unity PlayerPrefs, and reads typed values from PlayFab user data
 * dictionaries. A name is built by padding and prefixing the ID, and the ID is recovered by
 * stripping that prefix and parsing the rest. The token expiration is written and read with the
 * invariant culture, so the stored string parses the same under any device locale.
 */
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;
using PlayFab.ClientModels;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration
{
	public static class PlayFabDataTools
	{
		private const string PLAY_FAB_USER_NAME = "PlayFabUserName";
		private const string PLAY_FAB_PASSWORD = "PlayFabPassword";
		private const string FACEBOOK_TOKEN_STRING = "FacebookTokenString";
		private const string FACEBOOK_TOKEN_EXPERATION_TIME = "FacebookTokenExperationTime";

		public static string UserId2PlayFabName(uint ID)
		{
			// IDs shorter than six digits are zero-padded and longer ones are kept whole, so 42
			// becomes deadlyrun000042.
			string id = ID.ToString().PadLeft(6, '0');
			return "deadlyrun" + id;
		}

		public static uint PlayFabName2UserId(string playFabName)
		{
			int id = -1;
			// Every occurrence of the prefix is removed before parsing, and any remainder that is
			// not an integer within int range throws.
			if (int.TryParse(playFabName.Replace("deadlyrun",""), out id) == false)
			{
				throw new System.Exception("Invalid username!");
			}

			return (uint)id;
		}

		public static string GetPlayFabUserNameFromLocalStorage()
		{
			return PlayerPrefs.GetString(PLAY_FAB_USER_NAME);
		}

		public static void SetPlayFabUserNameToLocalStorage(string username)
		{
			PlayerPrefs.SetString(PLAY_FAB_USER_NAME, username);
		}

		/// <summary>
		/// An account registered before passwords were kept here has the shared default password.
		/// </summary>
		public static string GetPlayFabPasswordFromLocalStorage(string defaultPassword)
		{
			return PlayerPrefs.GetString(PLAY_FAB_PASSWORD, defaultPassword);
		}

		public static void SetPlayFabPasswordToLocalStorage(string password)
		{
			PlayerPrefs.SetString(PLAY_FAB_PASSWORD, password);
		}

		public static string GetFacebookTokenStringFromLocalStorage() 
		{
			return PlayerPrefs.GetString(FACEBOOK_TOKEN_STRING);
		}

		public static void SetFacebookTokenToLocalStorage(AccessToken token) 
		{
			PlayerPrefs.SetString(FACEBOOK_TOKEN_STRING, token.TokenString);
			PlayerPrefs.SetString(FACEBOOK_TOKEN_EXPERATION_TIME, token.ExpirationTime.ToString(CultureInfo.InvariantCulture));
		}

		public static System.DateTime GetFacebookTokenExperationTime() 
		{
			string time = PlayerPrefs.GetString(FACEBOOK_TOKEN_EXPERATION_TIME);

			System.DateTime date;
			// A missing or unparseable value leaves date at DateTime.MinValue.
			System.DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

			return date;
		}


		public static System.DateTime GetValue(Dictionary<string, UserDataRecord> from, string key, System.DateTime defaultValue) {
        	// Each overload returns the default only when the key is absent; a present but
        	// malformed value throws from Parse, and dates parse with the current culture.
        	return from.ContainsKey(key) ? System.DateTime.Parse(from[key].Value) : defaultValue;
        }

        public static int GetValue(Dictionary<string, UserDataRecord> from, string key, int defaultValue) {
        	return from.ContainsKey(key) ? int.Parse(from[key].Value) : defaultValue;
        }

        public static bool GetValue(Dictionary<string, UserDataRecord> from, string key, bool defaultValue) {
        	return from.ContainsKey(key) ? bool.Parse(from[key].Value) : defaultValue;
        }

        public static string GetValue(Dictionary<string, UserDataRecord> from, string key, string defaultValue) {
        	return from.ContainsKey(key) ? from[key].Value : defaultValue;
        }
	}
}
