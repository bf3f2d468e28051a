/// <summary>
/// A level's limits (moves or seconds) and the score thresholds of the three seashells.
/// </summary>
public class TermsData
{
    public int Moves;
    public int Time;
    public int Bronze;
    public int Silver;
    public int Gold;

    /// <summary>
    /// A level counts moves unless it runs on time.
    /// </summary>
    public bool IsHasMoves
    {
        get { return Time <= 0; }
    }
}
