using UnityEngine;

/// <summary>
/// A window-test hook: gets the opened window and drives it with the values set on the hook.
/// </summary>
public abstract class BaseWindowTest : MonoBehaviour
{
    public abstract void RunTest(BaseWindow bw);
}
