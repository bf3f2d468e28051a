// Stand-in for the Unity engine (UnityEngine.GameObject): a scene object holding its components, active or not, in the Transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [ThreadStatic]
        internal static GameObject s_constructing;

        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        /// <summary>False for assets (prefabs made by Resources.Load): they get no messages and are not found.</summary>
        internal bool _inScene;
        internal bool _dontDestroy;
        private readonly Transform _transform;
        private static int s_shown;
        /// <summary>When the object was made or last switched on: what comes on later lies above it (EngineHost.Cover).</summary>
        internal int _shownAt = ++s_shown;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _transform = (Transform)NewComponent(typeof(Transform));
            _components.Add(_transform);
            if (inScene)
            {
                World.AddRoot(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept as the layer. Unity takes only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is kept as the tag, and CompareTag below only compares strings. Unity rejects
        /// a tag that is not defined in its tag list, both when setting it and when comparing
        /// against it.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>Switches the object on or off; the change reaches the components of its subtree as OnEnable / OnDisable.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (value)
            {
                _shownAt = ++s_shown;
            }
            bool now = activeInHierarchy;
            if (was != now)
            {
                World.ActivationChanged(this, now);
            }
        }

        internal Component NewComponent(Type type)
        {
            GameObject previous = s_constructing;
            s_constructing = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c._gameObject = this;
                return c;
            }
            finally
            {
                s_constructing = previous;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and the ones it requires); it is woken at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (Type required in Messages.RequiredComponents(componentType))
            {
                if (GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            Component c = NewComponent(componentType);
            _components.Add(c);
            if (_inScene && activeInHierarchy)
            {
                World.Activate(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                if (c.GetType().Name == type && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (c is T t && !c._destroyed)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                CollectInChildren(child._gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// This walk checks the object and every parent whether active or not. Unity's
        /// parameterless GetComponentInParent skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>Calls the method of that name on every component of the object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no component can receive is dropped silently here. Unity's default,
            // SendMessageOptions.RequireReceiver, logs an error for it.
            foreach (Component c in _components.ToArray())
            {
                if (!c._destroyed)
                {
                    if (value == null)
                    {
                        Messages.Send(c, methodName);
                    }
                    else
                    {
                        Messages.Send(c, methodName, value);
                    }
                }
            }
        }

        public static GameObject Find(string name)
        {
            return World.FindByName(name);
        }
    }
}
