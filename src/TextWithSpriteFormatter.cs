using UnityEngine;

/// <summary>
/// A text followed by a sprite (a price and its coin): FormatText moves the sprite so that it
/// starts Spacing after the end of the text.
/// </summary>
public class TextWithSpriteFormatter : MonoBehaviour
{
    public TextMeshController Text;
    public Renderer TextRenderer;
    public Renderer SpriteRenderer;
    public float Spacing = 5f;

    public void FormatText()
    {
        float shift = TextRenderer.bounds.max.x + Spacing - SpriteRenderer.bounds.min.x;
        Transform sprite = SpriteRenderer.transform;
        sprite.position = new Vector3(sprite.position.x + shift, sprite.position.y, sprite.position.z);
    }
}
