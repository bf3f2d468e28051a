/// <summary>
/// A window told by ShareIndication when sharing ends.
/// </summary>
public interface IShareReciever
{
    void OnShareEnds();
}
