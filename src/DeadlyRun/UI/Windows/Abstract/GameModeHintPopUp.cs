/*
 * Turns on the hint panel for the given race type; any race type other than the three listed
 * changes nothing.
 */
using Analytics;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class GameModeHintPopUp : Window
	{
		[SerializeField, EditorAssigned]
		private GameObject arena;

		[SerializeField, EditorAssigned]
		private GameObject multiplayer;

		[SerializeField, EditorAssigned]
		private GameObject friends;

		public void Init(RaceType raceType)
		{
			switch (raceType)
			{
				case RaceType.Arena:
					arena.SetActive(true);
					break;
				case RaceType.Multi:
					multiplayer.SetActive(true);
					break;
				case RaceType.Friends:
					friends.SetActive(true);
					break;
			}
		}
	}
}
