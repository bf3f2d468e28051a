// Stand-in for the Unity engine's player: the host-facing controls of the stand-in (world reset, scenes, frames, keys, clicks, lookup).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static string _prefsPath;
        private static string _resourcesPath;
        private static readonly HashSet<string> _reported = new HashSet<string>();

        /// <summary>Exceptions thrown inside messages and coroutines since the last Reset (the engine logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>The PlayerPrefs file (default: env GAME_PREFS or ./player.prefs).</summary>
        public static string PrefsPath
        {
            get { return _prefsPath ?? Environment.GetEnvironmentVariable("GAME_PREFS") ?? "player.prefs"; }
            set
            {
                _prefsPath = value;
                PlayerPrefs.Load();
            }
        }

        /// <summary>The folder of the data files (default: AppContext.BaseDirectory/Resources).</summary>
        public static string ResourcesPath
        {
            get { return _resourcesPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { _resourcesPath = value; }
        }

        /// <summary>Plug-ins (DOTween) hook here; raised each frame after the clock has moved.</summary>
        public static event Action BeforeFrame;

        /// <summary>A fresh world: no objects, prefs reloaded from the file, time 0.</summary>
        public static void Reset()
        {
            World.Reset();
            DG.Tweening.DOTween.KillAll();
            Animator.ResetAll();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
            Exceptions.Clear();
            _reported.Clear();
            QuitRequested = false;
        }

        /// <summary>Registers a scene: its name and the component classes of its root objects (in build order).</summary>
        public static void RegisterScene(string name, params Type[] rootComponents)
        {
            World.Scenes[name] = rootComponents;
            if (!World.SceneOrder.Contains(name))
            {
                World.SceneOrder.Add(name);
            }
        }

        /// <summary>A scene object made from its class, woken (Awake, OnEnable) at once; Start comes with the next frame.</summary>
        public static GameObject CreateFromClass(Type componentType)
        {
            return Builder.CreateInScene(componentType);
        }

        /// <summary>One frame: scene swap, tweens, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            World.Frame(deltaTime);
        }

        public static void RunFor(float seconds, float step = 0.05f)
        {
            float target = Time.unscaledTime + seconds - step * 0.001f;
            while (Time.unscaledTime < target)
            {
                World.Frame(step);
            }
        }

        /// <summary>Input.GetKeyDown(key) (and GetKeyUp, GetKey) is true during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>A tap on the object: its tk2dUIItem's press and click, else OnMouseDown then OnMouseUp(AsButton); none when a cover lies over it.</summary>
        public static void Click(GameObject target)
        {
            if (Covered(target))
            {
                return;
            }
            tk2dUIItem item = target.GetComponent<tk2dUIItem>();
            if (item != null)
            {
                item.SimulateClick();
                return;
            }
            Collider box = target.GetComponent<Collider>();
            if (!target.activeInHierarchy || (box != null && !box.enabled))
            {
                Console.Error.WriteLine("[engine] '" + target.name + "' is not active or its collider is off: the tap misses it");
                return;
            }
            Input.SetMouseButton(true);
            target.SendMessage("OnMouseDown");
            Input.SetMouseButton(false);
            target.SendMessage("OnMouseUp");
            target.SendMessage("OnMouseUpAsButton");
        }

        /// <summary>A drag with the button held from one object over another: OnMouseDown on the first, OnMouseExit, OnMouseEnter on the second, OnMouseUp on the first.</summary>
        public static void Drag(GameObject from, GameObject to)
        {
            if (Covered(from))
            {
                return;
            }
            Input.SetMouseButton(true);
            from.SendMessage("OnMouseEnter");
            from.SendMessage("OnMouseDown");
            from.SendMessage("OnMouseExit");
            to.SendMessage("OnMouseEnter");
            Input.SetMouseButton(false);
            from.SendMessage("OnMouseUp");
            to.SendMessage("OnMouseExit");
        }

        /// <summary>
        /// What takes the taps meant for the object, or null. A touch goes to the nearest collider: an active collider that takes
        /// no touch itself (no tk2dUIItem, as a window's shadow) covers the screen as it was when it came on; only objects made
        /// or switched on after it (the window shown over it), and their children, lie above it.
        /// </summary>
        public static GameObject Cover(GameObject target)
        {
            GameObject cover = null;
            foreach (GameObject go in World.AllObjects())
            {
                Collider box = go.GetComponent<Collider>();
                if (box != null && box.enabled && go.activeInHierarchy && go.GetComponent<tk2dUIItem>() == null && (cover == null || go._shownAt > cover._shownAt))
                {
                    cover = go;
                }
            }
            for (Transform t = target.transform; t != null && cover != null; t = t.parent)
            {
                if (t.gameObject._shownAt > cover._shownAt)
                {
                    return null;
                }
            }
            return cover;
        }

        private static bool Covered(GameObject target)
        {
            GameObject cover = Cover(target);
            if (cover != null)
            {
                Console.Error.WriteLine("[engine] '" + target.name + "' lies under '" + cover.name + "': the tap misses it");
            }
            return cover != null;
        }

        /// <summary>
        /// The object at the hierarchy path "Root/Child/Child" (active or not; an active one first), or null.
        /// A part "Name[2]" is the third active object of that name among its siblings.
        /// </summary>
        public static GameObject Find(string path)
        {
            return FindPart(World.Roots.ToArray(), path.Trim('/').Split('/'), 0);
        }

        private static GameObject FindPart(IList<GameObject> siblings, string[] parts, int at)
        {
            string name = parts[at];
            int index = -1;
            int open = name.LastIndexOf('[');
            if (open > 0 && name.EndsWith("]", StringComparison.Ordinal) && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index)
                && !siblings.Any(go => go.name == name))
            {
                name = name.Substring(0, open);
            }
            else
            {
                index = -1;
            }
            List<GameObject> matches = siblings.Where(go => go.name == name && (index < 0 || go.activeSelf)).OrderBy(go => go.activeSelf ? 0 : 1).ToList();
            if (index >= 0)
            {
                matches = index < matches.Count ? new List<GameObject> { matches[index] } : new List<GameObject>();
            }
            foreach (GameObject match in matches)
            {
                GameObject found = at == parts.Length - 1 ? match
                    : FindPart(match.transform.Cast<Transform>().Select(t => t.gameObject).ToList(), parts, at + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The scene's root objects, in order.</summary>
        public static IReadOnlyList<GameObject> Roots
        {
            get { return World.Roots.ToArray(); }
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the engine does when the app goes to or comes from the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (GameObject go in World.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour b && !b._destroyed)
                    {
                        Messages.Send(b, "OnApplicationPause", paused);
                    }
                }
            }
        }

        /// <summary>Set once the app has been closed (Application.Quit or Quit): the host should stop.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>The app closes: OnApplicationQuit to every script, and the prefs are written.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (GameObject go in World.AllObjects())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour b && !b._destroyed)
                    {
                        Messages.Send(b, "OnApplicationQuit");
                    }
                }
            }
            PlayerPrefs.Save();
        }

        internal static void RaiseBeforeFrame()
        {
            BeforeFrame?.Invoke();
        }

        /// <summary>Logs the exception (each kind once per place, as the console would collapse them) and keeps it in Exceptions.</summary>
        internal static void ReportException(Exception e, string where)
        {
            if (Exceptions.Count < 1000)
            {
                Exceptions.Add(e);
            }
            string key = where + "|" + e.GetType().FullName + "|" + e.TargetSite;
            if (_reported.Add(key))
            {
                Console.Error.WriteLine("[engine] exception in " + where + ": " + e);
            }
        }
    }
}
