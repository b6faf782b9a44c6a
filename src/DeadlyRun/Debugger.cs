/*
 * Sends log messages to Unity's console: the Exception type goes to Debug.LogError, every other
 * type to Debug.Log.
 */
using UnityEngine;

namespace DeadlyRun
{
    public enum DebugType
    {
        Main,
        Exception
    }

    public static class Debugger
    {
        public static void Log(string message, DebugType type = DebugType.Main)
        {
            if (type == DebugType.Exception)
            {
                Debug.LogError(message);
            }
            else
            {
                Debug.Log(message);
            }
        }
    }
}
