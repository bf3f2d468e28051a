/*
 * Maps a zero-based day index to a fixed reward. Days 0 through 13 each get a hard-coded type and
 * amount, and any other day, including negatives and 14 or above, gets the fallback.
 */
using UnityEngine;

public class DailyBonusRewards
{
	public static RewardData GetRewardAtDay(int day)
	{
		switch (day)
		{
			case 0:
				return new RewardData(RewardType.Coins, 10);
			case 1:
				return new RewardData(RewardType.Coins, 20);
			case 2:
				return new RewardData(RewardType.Steps, 5);
			case 3:
				return new RewardData(RewardType.ScratchTicket, 1);
			case 4:
				return new RewardData(RewardType.Coins, 30);
			case 5:
				return new RewardData(RewardType.Coins, 10);
			case 6:
				return new RewardData(RewardType.Hoop, 1);
			case 7:
				return new RewardData(RewardType.Coins, 10);
			case 8:
				return new RewardData(RewardType.Coins, 30);
			case 9:
				return new RewardData(RewardType.Coins, 10);
			case 10:
				return new RewardData(RewardType.Dolphin, 1);
			case 11:
				return new RewardData(RewardType.Coins, 100);
			case 12:
				return new RewardData(RewardType.Coins, 10);
			case 13:
				return new RewardData(RewardType.Coins, 20);
		}
		// Reached only when no case matched. After logging, the method still returns 10 coins, the
		// same reward as day 0, so it never returns null.
		Debug.LogError("cannot find reward for day: " + day);
		return new RewardData(RewardType.Coins, 10);
	}
}
