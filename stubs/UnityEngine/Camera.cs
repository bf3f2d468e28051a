// Stand-in for UnityEngine.Camera and Screen: an orthographic camera that draws nothing, on a fixed-size screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public bool orthographic { get; set; } = true;

        /// <summary>The first camera in the scene; a scene always has one, so one is made when none is there.</summary>
        public static Camera main
        {
            get
            {
                Camera camera = FindObjectOfType<Camera>();
                if (camera == null)
                {
                    GameObject go = new GameObject("Main Camera");
                    go.tag = "MainCamera";
                    camera = go.AddComponent<Camera>();
                }
                return camera;
            }
        }

        /// <summary>Screen pixels to world units: the screen's middle is the camera's position, its height 2 * orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                origin.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }
    }

    public static class Screen
    {
        /// <summary>A phone screen held upright (pixels).</summary>
        public static int width { get; set; } = 720;

        public static int height { get; set; } = 1280;
    }
}
