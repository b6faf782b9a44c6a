using DeadlyRun;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Sets the single instance in Awake, so a later Awake replaces it. Destroying the current
	/// instance clears Instance; destroying another copy leaves it.
	/// </summary>
	public class SingletonMonoBehaviour<TSelf> : MonoBehaviour, ISingleton where TSelf : SingletonMonoBehaviour<TSelf>
	{
		public static TSelf Instance { get; private set; }

		[UsedImplicitly]
		protected virtual void Awake()
		{
			Instance = (TSelf)this;

			AppController.RegisterSingleton(this);
		}

		[UsedImplicitly]
		protected virtual void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		/// <summary>
		/// Lets outside code drop the static reference without destroying the object.
		/// </summary>
		public void RemoveInstanceReference()
		{
			Instance = null;
		}
	}
}
