using System.Collections.Generic;
using DeadlyRun.Utils;
using DG.Tweening;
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
            // Done within a frame, so the singletons' objects are gone at its end, before the first
            // scene loads on the next.
            DOVirtual.DelayedCall(0, () =>
            {
                foreach (ISingleton singleton in singletons.ToArray())
                {
                    var component = singleton as Component;
                    if (component != null)
                    {
                        Destroy(component.gameObject);
                    }
                }
                SceneManager.LoadScene(FirstScene);
            });
        }

        /// <summary>
        /// The first scene's AppController wakes first, when the objects of the run before a soft
        /// reset are gone: only then are that run's other singletons (the Profile's data with them)
        /// forgotten, and Photon and the tweens (the ping loop's among them) left as a fresh start
        /// finds them.
        /// </summary>
        protected override void Init()
        {
            foreach (ISingleton singleton in singletons)
            {
                if (!(singleton is AppController))
                {
                    singleton.RemoveInstanceReference();
                }
            }
            singletons.Clear();
            PhotonNetwork.Disconnect();
            DOTween.KillAll();
        }
    }
}
