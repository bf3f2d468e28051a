using UnityEngine;

/// <summary>
/// A text followed by a sprite, the pair centred on this object's position.
/// </summary>
public class TextWithSpriteFormatterCentered : TextWithSpriteFormatter
{
    public void SetText(string text)
    {
        Text.SetText(text);
        FormatText();

        float center = (TextRenderer.bounds.min.x + SpriteRenderer.bounds.max.x) * 0.5f;
        float shift = transform.position.x - center;
        foreach (Transform part in new[] { TextRenderer.transform, SpriteRenderer.transform })
        {
            part.position = new Vector3(part.position.x + shift, part.position.y, part.position.z);
        }
    }
}
