/*
 * Lets the player pick a level through two linked carousels, one of areas and one of levels.
 * Choosing a level moves the area carousel to that level's location. Choosing an area moves the
 * level carousel to the first level of that location, unless the current level is already there.
 * The next action passes the chosen level name to the menu flow, with "Random" sent as null. The
 * left and right buttons hide at the ends of the area carousel. Handlers are subscribed in Start
 * and removed in OnDestroy.
 */
using System;
using GartaVel;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class SelectLevelWindow : Window
	{
		[SerializeField] private CarouselToggler levelSelectorCarousel;
		[SerializeField] private CarouselToggler areaSelectorCarousel;
		[SerializeField] private Button rightButton;
		[SerializeField] private Button leftButton;

		private LevelMetaData currentLevelMetaData;

		private string currentSelectedArea = "None";
		/// <summary>
		/// "Random" stays until a level selection event arrives, and InternalNextAction turns it
		/// into null.
		/// </summary>
		private string currentSelectedLevel = "Random";

		protected override void InternalNextAction()
		{
			if (CurrentLevelIsOk)
				MenuFlowController.Instance.SelectLevel(currentSelectedLevel == "Random" ? null : currentSelectedLevel);
		}

		/// <summary>
		/// The getter returns a constant true, so the next action always selects a level.
		/// </summary>
		public bool CurrentLevelIsOk
		{
			get { return true; }
		}

		protected override void Start()
		{
			base.Start();
			levelSelectorCarousel.LevelSelectionChanged += LevelSelectorCarouselOnLevelSelectionChanged;
			areaSelectorCarousel.LevelSelectionChanged += AreaSelectorCarouselOnLevelSelectionChanged;
			// Restores a level chosen earlier by matching LevelMetaData.LevelName on the carousel
			// toggles.
			var levelName = MenuFlowController.LevelName;
			if (levelName != null)
				levelSelectorCarousel.SwitchToFirst(toggle => toggle.GetComponent<LevelMetaData>().LevelName == levelName);
			SetButtonsEnabled();
		}

		private void AreaSelectorCarouselOnLevelSelectionChanged(MetaData metaData)
		{
			var data = (AreaMetaData) metaData;
			var locationName = data.LocationName;
			SetButtonsEnabled();
			// If the level handler moved the area carousel, the location already matches, so the
			// level the player picked is not replaced.
			if (currentLevelMetaData == null || currentLevelMetaData.LocationName != locationName)
				levelSelectorCarousel.SwitchToFirst(
					toggle => toggle.GetComponent<LevelMetaData>().LocationName == locationName);
		}

		/// <summary>
		/// Called after every area change and once in Start, so the arrows track the area
		/// carousel's ends.
		/// </summary>
		private void SetButtonsEnabled()
		{
			leftButton.gameObject.SetActive(!areaSelectorCarousel.IsLeftmostSelected);
			rightButton.gameObject.SetActive(!areaSelectorCarousel.IsRightmostSelected);
		}

		private void LevelSelectorCarouselOnLevelSelectionChanged(MetaData metaData)
		{
			// Assumes the level carousel carries only LevelMetaData; any other MetaData type
			// throws InvalidCastException.
			var data = (LevelMetaData) metaData;
			currentLevelMetaData = data;
			currentSelectedLevel = data.LevelName;
			var locationName = currentLevelMetaData.LocationName;
			areaSelectorCarousel.SwitchToFirst(
				toggle => toggle.GetComponent<AreaMetaData>().LocationName == locationName);
		}

		#region Unity Events

		[UsedImplicitly]
		private void OnDestroy()
		{
			levelSelectorCarousel.LevelSelectionChanged -= LevelSelectorCarouselOnLevelSelectionChanged;
			areaSelectorCarousel.LevelSelectionChanged -= AreaSelectorCarouselOnLevelSelectionChanged;
		}

		#endregion
	}
}
