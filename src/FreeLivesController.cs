/// <summary>
/// Per-game flag for the free life: cleared when a level starts.
/// </summary>
public class FreeLivesController
{
    private static FreeLivesController _instance;

    public static FreeLivesController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FreeLivesController();
            }
            return _instance;
        }
    }

    public bool IsFreeLivesUsedInThisGame { get; set; }
}
