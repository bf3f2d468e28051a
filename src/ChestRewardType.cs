/// <summary>
/// What a level-challenge chest gives.
/// </summary>
public enum ChestRewardType
{
    Coins,
    Hoop,
    Dolphin,
    Tornado,
    Moves,
    Unlim
}
