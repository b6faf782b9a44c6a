/*
 * Base for rewards: subclasses supply type, amount, text and Get, which applies the reward; the
 * base keeps the analytics source.
 */
using UnityEngine;

namespace DeadlyRun.Game.Players.Rewards
{
	public abstract class Reward
	{
		public abstract RewardType Type { get; }
		public abstract int Amount { get; protected set; }
		public abstract bool HasAmount { get; }
	    protected Analytics.CurrencyItemType rewardSource;

        public virtual GameObject View
		{
			get
			{
				// Every read builds a new icon object, so cache the result rather than reading
				// View repeatedly.
				var icon = Icons.GetIconView();
				icon.sprite = Icons.GetRewardIcon(Type);
				return icon.gameObject;
			}
		}

	    protected Reward(Analytics.CurrencyItemType rewardSource)
	    {
	        this.rewardSource = rewardSource;
	    }

        public abstract void Get();
	    public abstract string bottomText { get; }

        public override string ToString()
		{
			return string.Format("[{0} of {1}]", Amount, Type);
		}
	}
}
