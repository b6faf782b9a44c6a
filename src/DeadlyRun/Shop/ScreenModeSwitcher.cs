/*
 * Switches the shop screen between a standard mode and a friends mode through static methods,
 * which work on the single instance recorded in Awake. The two modes flip the same objects to
 * opposite states: background, player skeleton versus friends' skeletons, object panel, and the
 * contact side fader fading in or out.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Faders;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Shop
{
	public class ScreenModeSwitcher : MonoBehaviour
	{
		private static ScreenModeSwitcher instance;
		
		[SerializeField, EditorAssigned] private GameObject simpleBg;
		[SerializeField, EditorAssigned] private GameObject friendsBg;
		[SerializeField, EditorAssigned] private Skeleton playerSkeleton;
		[SerializeField, EditorAssigned] private GameObject friensSkeletons;
		[SerializeField, EditorAssigned] private GameObject objectPanel;
		[SerializeField, EditorAssigned] private SideFader contactUs;

		[UsedImplicitly]
		private void Awake()
		{
			// The static methods read this field, so calling them before this Awake has run throws
			// a NullReferenceException.
			instance = this;
		}

		public static void ShowStandartMode()
		{
			instance.simpleBg.SetActive(true);
			instance.friendsBg.SetActive(false);
			instance.playerSkeleton.gameObject.SetActive(true);
			instance.friensSkeletons.SetActive(false);
			instance.objectPanel.SetActive(true);
			instance.contactUs.FadeIn();
		}
		
		public static void ShowFriendMode()
		{
			instance.simpleBg.SetActive(false);
			instance.friendsBg.SetActive(true);
			instance.playerSkeleton.gameObject.SetActive(false);
			instance.friensSkeletons.SetActive(true);
			instance.objectPanel.SetActive(false);
			instance.contactUs.FadeOut(null);
		}
	}
}
