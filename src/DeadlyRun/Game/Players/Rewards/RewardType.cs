/*
 * Kinds of reward; each reward class reports one through its Type property.
 */
namespace DeadlyRun.Game.Players.Rewards
{
	public enum RewardType
	{
		Coins,
		Teeth,
		Exp,
		Key,
		Ticket,
		Boosters,
		Clothes,
		Weapon,
		UnlockWeapon,
		UnlockMode
	}
}
