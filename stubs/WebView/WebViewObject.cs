// Stand-in for the unity-webview plug-in (WebViewObject): no web view here; keeps the close-button label.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public static string ExitButtonLabel { get; set; }
}
