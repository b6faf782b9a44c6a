/*
 * Starts and stops coroutines on the single global Coroutiner instance, so they run on that object
 * rather than on the caller. When no instance exists, each method logs an error and does nothing,
 * and StartGlobalCoroutine returns null.
 */
using System.Collections;
using DeadlyRun.Utils;
using UnityEngine;

namespace Utils
{
    public class Coroutiner : GameGlobalMonoBehaviour<Coroutiner>
    {
        public static Coroutine StartGlobalCoroutine(IEnumerator routine)
        {
            if (Instance == null)
            {
                Debug.LogError($"Cannot start global coroutine because {nameof(Coroutiner)} instance does not exit");
                
                return null;
            }
            
            return Instance.StartCoroutine(routine);
        }
        
        /// <summary>
        /// Unity stops an IEnumerator-started coroutine only when given the same enumerator object
        /// that was passed to start it.
        /// </summary>
        public static void StopGlobalCoroutine(IEnumerator routine)
        {
            if (Instance == null)
            {
                Debug.LogError($"Cannot stop global coroutine because {nameof(Coroutiner)} instance does not exit");

                return;
            }

            Instance.StopCoroutine(routine);
        }
        
        public static void StopGlobalCoroutine(Coroutine routine)
        {
            if (Instance == null)
            {
                Debug.LogError($"Cannot stop global coroutine because {nameof(Coroutiner)} instance does not exit");

                return;
            }

            Instance.StopCoroutine(routine);
        }
    }
}
