// Stand-in for UnityEngine.TextMesh and Font: the label keeps its text, colour and font; nothing is drawn.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Unity draws a TextMesh through the MeshRenderer beside it.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Color color { get; set; } = Color.white;

        public Font font { get; set; }

        public int fontSize { get; set; }

        public float characterSize { get; set; } = 1f;
    }
}
