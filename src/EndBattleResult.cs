/// <summary>
/// What UserDataHolder.EndBattle made of a level result: the data, and what it opened or gave.
/// </summary>
public class EndBattleResult
{
    public LevelEndData levelWinData;
    public bool IsNewLevel;
    public bool IsNewSeason;
    public bool IsBonusLevel;
    public bool IsFirstWin;
    public bool Seashell;
    public int SeashellCount;
    public bool Treasure;
    public bool FriendSecured;
    public bool IsChampion;
    public bool IsSpecialSeason;
    public int NewMode;
}
