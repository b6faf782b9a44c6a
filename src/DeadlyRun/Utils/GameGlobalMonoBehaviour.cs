/*
 * Generic base for persistent singletons. The first instance to wake becomes Instance, runs Init,
 * survives scene loads and registers with AppController. Any later copy instead calls AwakeAgain
 * on the existing instance and destroys its own GameObject. RemoveInstanceReference empties the
 * slot so a later instance can take over.
 */
using JetBrains.Annotations;
using System;
using DeadlyRun.Utils;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DeadlyRun.Utils
{
    public class GameGlobalMonoBehaviour<TSelf> : MonoBehaviour, ISingleton where TSelf : GameGlobalMonoBehaviour<TSelf>
    {
        private static TSelf instance;

        public static TSelf Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        protected void Awake()
        {
            if (Instance == null)
            {
                // The cast always succeeds, because the constraint makes TSelf this class's own
                // subtype.
                Instance = this as TSelf;
                Init();
                DontDestroyOnLoad(gameObject);
                AppController.RegisterSingleton(this);
            }
            else
            {
                Instance.AwakeAgain();
                // The whole GameObject of the duplicate is destroyed, so any other components on
                // it go too.
                Destroy(gameObject);
                return;
            }
        }

        protected virtual void Init()
        {
            
        }

        protected virtual void AwakeAgain()
        {
            Debug.Log("Awake again! " + name);
        }

        public virtual void RemoveInstanceReference()
        {
            Instance = null;
        }
    }
}
