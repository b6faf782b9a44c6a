/*
 * Keeps the app version string and a build date read from the "version" text resource.
 */
using System;
using UnityEngine;

public class VersionReader
{
	public static object CurrentVersion = Application.version;

	public static DateTime CurrentVersionDateTime { get; private set; }

	public static void LoadVersion()
	{
		try
		{
			var versionAsset = Resources.Load<TextAsset>("version");
			var dateString = versionAsset.text;
			// The resource must hold a long from DateTime.ToBinary. On failure the error is logged
			// and the date stays DateTime.MinValue.
			CurrentVersionDateTime = DateTime.FromBinary(long.Parse(dateString));
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}
