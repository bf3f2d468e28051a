/*
 * Shows the running app version and a change log in a scrolling area, and the update button opens
 * the platform's store page before closing.
 */
using UnityEngine;

public class UpdateWindow : WindowWithClose
{
    [SerializeField]
    private TextMeshController _currentVersionTextMesh;

    [SerializeField]
    private TextMeshController _changeLogTextMesh;

    [SerializeField]
    private tk2dUIScrollableArea _area;

    [SerializeField]
    private tk2dUIItem _updateButton;

    public void Initialize(string updateVersion, string changeLog)
    {
        Font font = LangManager.GetCurrentFont();
        _currentVersionTextMesh.ChangeFont(font);
        string versionText = LangManager.GetText(LangElement.UpdateWindowCurrentVersion);
        // The localized template receives the app version as its {0} argument.
        _currentVersionTextMesh.Text = string.Format(versionText, Application.version.ToString());
        _currentVersionTextMesh.Commit();

        _changeLogTextMesh.Text = changeLog;
        _changeLogTextMesh.Commit();
        // The scroll length comes from the rendered height of the change log, so Commit must run
        // first for the bounds to reflect the new text.
        _area.ContentLength = _changeLogTextMesh.GetComponent<Renderer>().bounds.size.y;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _updateButton.OnClickUIItem += OnUpdateButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _updateButton.OnClickUIItem -= OnUpdateButtonPressed;
    }

    private void OnUpdateButtonPressed(tk2dUIItem obj)
    {
        // iOS players get the App Store link, and every other platform gets the market link.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
        }
        else
        {
            Application.OpenURL("market://details?id=com.example.mermaid");
        }
        CloseWithEvent();
    }
}
