using System.Collections.Generic;
using DeadlyRun.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DeadlyRun
{
    /// <summary>
    /// The persistent root object of the first scene: keeps every global singleton, and a soft
    /// reset drops them all and loads the first scene again.
    /// </summary>
    public class AppController : GameGlobalMonoBehaviour<AppController>
    {
        public const string FirstScene = "LoadingScene";

        private static readonly List<ISingleton> singletons = new List<ISingleton>();

        public static void RegisterSingleton(ISingleton singleton)
        {
            if (!singletons.Contains(singleton))
            {
                singletons.Add(singleton);
            }
        }

        public static void SoftReset()
        {
            Debug.Log("Soft reset");
            foreach (ISingleton singleton in singletons.ToArray())
            {
                singleton.RemoveInstanceReference();
                var component = singleton as Component;
                if (component != null)
                {
                    Destroy(component.gameObject);
                }
            }
            singletons.Clear();
            SceneManager.LoadScene(FirstScene);
        }
    }
}
