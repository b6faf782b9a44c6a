/*
 * Shows a chest reward window and picks the size of the pile from the type of the first reward
 * only. Teeth and Weapon show the big pile, Clothes and Boosters the middle one, and any other
 * type the small one.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class ChestRewardWindow : RewardWindow
	{
		[SerializeField] [EditorAssigned] private GameObject smallAmount;
		[SerializeField] [EditorAssigned] private GameObject middleAmount;
		[SerializeField] [EditorAssigned] private GameObject bigAmount;

		public override void Init(List<Reward> rewards)
		{
			base.Init(rewards);
			// An empty list still runs the base setup but activates no pile.
			if (rewards.Count == 0) return;
			switch (rewards[0].Type)
			{
				case RewardType.Teeth:
				case RewardType.Weapon:
					bigAmount.SetActive(true);
					break;
				case RewardType.Clothes:
				case RewardType.Boosters:
					middleAmount.SetActive(true);
					break;
				default:
					smallAmount.SetActive(true);
					break;
			}
		}
	}
}
