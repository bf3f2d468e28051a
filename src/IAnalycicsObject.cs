/// <summary>
/// Something that analytics workers can send: it gives its JSON text.
/// </summary>
public interface IAnalycicsObject
{
    string ToJsonString();
}
