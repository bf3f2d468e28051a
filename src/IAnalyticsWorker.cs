/// <summary>
/// One analytics service behind AnalyticsSender.
/// </summary>
public interface IAnalyticsWorker
{
    void SendObject(IAnalycicsObject @object);
}
