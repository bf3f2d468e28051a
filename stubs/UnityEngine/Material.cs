// Stand-in for UnityEngine.Material and Shader: assets kept by name, nothing drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object
    {
        /// <summary>Every shader name is known: a shader of that name.</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
