/// <summary>
/// The first-win rewards of a season's six bonus levels, by bonus level index.
/// </summary>
public enum BonusLevelsRewards
{
    Coins_100_Steps_5,
    Coins_150_Unlim_30,
    Coins_200_Tornado_1,
    Coins_250_Hoop_1_Unlim_60,
    Coins_300_Dolphin_1,
    Coins_500_Dolphin_1_Unlim_120
}
