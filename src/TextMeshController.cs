using UnityEngine;

/// <summary>
/// A label: the TextMesh on this object, plus optional copies of it behind (the outline effect)
/// drawn in EffectColor. Text set through Text shows after Commit; SetText does both.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextMeshController : MonoBehaviour
{
    public Color EffectColor = Color.black;

    [SerializeField]
    private TextMesh[] _effects = new TextMesh[0];

    private TextMesh _textMesh;
    private string _text = string.Empty;

    public TextMesh TextMesh
    {
        get
        {
            if (_textMesh == null)
            {
                _textMesh = GetComponent<TextMesh>();
            }
            return _textMesh;
        }
    }

    public string Text
    {
        get { return _text; }
        set { _text = value; }
    }

    public void Commit()
    {
        TextMesh.text = _text;
        foreach (TextMesh effect in _effects)
        {
            effect.text = _text;
        }
    }

    public void SetText(string text)
    {
        Text = text;
        Commit();
    }

    public void SetText(LangElement element)
    {
        SetText(LangManager.GetText(element));
    }

    /// <summary>
    /// Languages with their own script bring their own font. No font keeps the current one.
    /// </summary>
    public void ChangeFont(Font font)
    {
        if (font == null)
        {
            return;
        }
        TextMesh.font = font;
        foreach (TextMesh effect in _effects)
        {
            effect.font = font;
        }
    }

    public void RefreshEffectColor()
    {
        foreach (TextMesh effect in _effects)
        {
            effect.color = EffectColor;
        }
    }

    /// <summary>
    /// The width the text would take, measured on the label and put back as it was.
    /// </summary>
    public float WidthTextWithoutChange(string text)
    {
        string shown = TextMesh.text;
        TextMesh.text = text;
        float width = GetComponent<Renderer>().bounds.size.x;
        TextMesh.text = shown;
        return width;
    }
}
