/*
 * Loading-screen window reached through a static Instance set in Awake. Each Show method hides the
 * spinner and loading text and shows one message: outdated build, another device, or no internet.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun
{
	public class LoadingErrorWindow : MonoBehaviour
	{
		public static LoadingErrorWindow Instance { get; private set; }

		[SerializeField] private GameObject spiner;
		[SerializeField] private GameObject loadingText;
		[SerializeField] private GameObject absolete;
		[SerializeField] private GameObject anotherDevice;
		[SerializeField] private GameObject noInternetConnection;

		[UsedImplicitly]
		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Opens the game's store page so the player can update.
		/// </summary>
		public void OnAbsoleteClick()
		{
			Application.OpenURL("market://details?id=com.quaravoinc.deadlyrun");
		}

		public void ShowAbsolete()
		{
			spiner.SetActive(false);
			absolete.SetActive(true);
			loadingText.SetActive(false);
		}
		
		public void ShowAnotherDevice()
		{
			// Activates the parent first, because this window can sit under an inactive parent.
			// ShowAbsolete does not do this.
			transform.parent.gameObject.SetActive(true);
			spiner.SetActive(false);
			anotherDevice.SetActive(true);
			loadingText.SetActive(false);
		}

		public void ShowNoInternetConnection()
		{
			transform.parent.gameObject.SetActive(true);
			
			spiner?.SetActive(false);
			noInternetConnection?.SetActive(true);
			loadingText?.SetActive(false);
		}
	}
}
