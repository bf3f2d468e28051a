/// <summary>
/// Where the buy-lives window was asked for.
/// </summary>
public enum BuyLivesReason
{
    Map,
    Retry,
    Store
}

/// <summary>
/// Opens the buy-lives window over the current scene.
/// </summary>
public static class BuyLivesHelper
{
    public static void ShowBuyLivesWindow(BuyLivesReason reason)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives);
    }
}

// MapGUIController imports this namespace. The lives types are used from files without that
// using line as well, so they stay in the global namespace.
namespace Assets.MyScripts.Controllers.Buy_Lives
{
}
