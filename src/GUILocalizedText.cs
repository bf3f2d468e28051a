using UnityEngine;

/// <summary>
/// A label that shows the text of its LangElement in the current language, with the current
/// language's font.
/// </summary>
public class GUILocalizedText : MonoBehaviour
{
    public LangElement Element;

    [SerializeField]
    private TextMeshController _textMesh;

    private void Start()
    {
        UpdateText(null);
    }

    /// <summary>
    /// With arguments, the text is a pattern that they fill ("{0}", "{1}" ...).
    /// </summary>
    public void UpdateText(params object[] args)
    {
        string text = LangManager.GetText(Element);
        if (args != null)
        {
            text = string.Format(text, args);
        }
        _textMesh.ChangeFont(LangManager.GetCurrentFont());
        _textMesh.SetText(text);
    }
}
