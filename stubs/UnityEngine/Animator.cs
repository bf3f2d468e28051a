// Stand-in for UnityEngine.Animator: keeps the state it was told to play and its parameters; nothing moves, but the clips' animation events (Resources/AnimatorEvents.json) are sent by name to the scripts on its object as time passes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly List<Animator> _playing = new List<Animator>();
        private static Dictionary<string, List<KeyValuePair<float, string>>> _events;
        private static string _eventsPath;

        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private List<KeyValuePair<float, string>> _pending;
        private int _next;
        private float _time;

        public float speed { get; set; } = 1f;

        /// <summary>The state last started with Play ("" before any).</summary>
        public string CurrentState { get; private set; } = "";

        public void Play(string stateName)
        {
            CurrentState = stateName;
            StartEvents(stateName);
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            StartEvents(name);
        }

        /// <summary>The events of the clip that the state or trigger starts, from its beginning.</summary>
        private void StartEvents(string name)
        {
            _pending = Events(name);
            _next = 0;
            _time = 0f;
            if (_pending != null && !_playing.Contains(this))
            {
                _playing.Add(this);
            }
        }

        /// <summary>
        /// Once a frame, after Update: each playing animator's clock moves on and the events it passes are sent,
        /// in order, to its object (SendMessage). An animator turned off or on an inactive object drops its clip.
        /// </summary>
        internal static void Advance()
        {
            foreach (Animator a in _playing.ToArray())
            {
                if (!a._destroyed && a.isActiveAndEnabled && a._pending != null)
                {
                    a._time += Time.deltaTime * a.speed;
                    while (a._next < a._pending.Count && a._pending[a._next].Key <= a._time && a.isActiveAndEnabled)
                    {
                        a._next++;
                        a.gameObject.SendMessage(a._pending[a._next - 1].Value);
                    }
                    if (a._next < a._pending.Count && a.isActiveAndEnabled)
                    {
                        continue;
                    }
                }
                a._pending = null;
                _playing.Remove(a);
            }
        }

        internal static void ResetAll()
        {
            _playing.Clear();
        }

        /// <summary>AnimatorEvents.json: state or trigger name -> [{"time": seconds, "function": name}], or null.</summary>
        private static List<KeyValuePair<float, string>> Events(string name)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, "AnimatorEvents.json");
            if (_events == null || _eventsPath != file)
            {
                _events = new Dictionary<string, List<KeyValuePair<float, string>>>();
                _eventsPath = file;
                if (File.Exists(file))
                {
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                    foreach (JsonProperty state in doc.RootElement.EnumerateObject())
                    {
                        List<KeyValuePair<float, string>> list = new List<KeyValuePair<float, string>>();
                        foreach (JsonElement e in state.Value.EnumerateArray())
                        {
                            list.Add(new KeyValuePair<float, string>(e.GetProperty("time").GetSingle(), e.GetProperty("function").GetString()));
                        }
                        _events[state.Name] = list.OrderBy(e => e.Key).ToList();
                    }
                }
            }
            return name != null && _events.TryGetValue(name, out List<KeyValuePair<float, string>> events) ? events : null;
        }
    }
}
