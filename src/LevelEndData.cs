/// <summary>
/// The result of one played level, handed to UserDataHolder.EndBattle.
/// </summary>
public class LevelEndData
{
    public bool IsWin;
    public LevelType Type;
    public int Season;
    public int LevelNumber;
    public int Points;
    public int Stars;
    public int Moves;
    public int Time;
    public int UsedMoves;
    public int UsedTime;
    public int Task1Number;
    public int Task2Number;
    public int Task3Number;
    public TermsData Terms;
}
