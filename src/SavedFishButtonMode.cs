/// <summary>
/// A season button of the sea friends screen: an opened season, a locked one, or none (past the
/// last season).
/// </summary>
public enum SavedFishButtonMode
{
    Active,
    Locked,
    Disabled
}

// MapGUIController imports this namespace. The sea friends types are used from files without that
// using line as well, so they stay in the global namespace.
namespace Assets.MyScripts.Sea_Friends
{
}
