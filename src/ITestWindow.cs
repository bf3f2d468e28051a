/// <summary>
/// A window that the window-test harness can put into test mode before it is shown.
/// </summary>
public interface ITestWindow
{
    void PrepareTest(params object[] data);
}
