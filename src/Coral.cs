/// <summary>
/// A coral: a fixed wall cell. Nothing passes it, lightning stops at it, hits leave it.
/// </summary>
public class Coral : BaseItem
{
}
