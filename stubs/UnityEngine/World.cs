// Stand-in for the Unity engine's player loop: the scene's objects, activation, the frame (Start, Update, Invoke, coroutines, LateUpdate), destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<(Object target, float time)> _delayedDestroy = new List<(Object, float)>();
        internal static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();
        internal static readonly List<string> SceneOrder = new List<string>();
        internal static string ActiveScene = "";
        internal static int ActiveSceneIndex = -1;
        private static string _pendingScene;
        private static readonly List<AsyncOperation> _pendingSceneOps = new List<AsyncOperation>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        // ---- hierarchy and scene membership ----

        internal static void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go))
            {
                Roots.Add(go);
            }
            SetInScene(go, true);
        }

        internal static void RemoveRoot(GameObject go)
        {
            Roots.Remove(go);
        }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            go._inScene = inScene;
            foreach (Transform child in go.transform._children)
            {
                SetInScene(child._gameObject, inScene);
            }
        }

        /// <summary>All objects of the scene, depth first in hierarchy order.</summary>
        internal static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in Roots.ToArray())
            {
                Collect(root, all);
            }
            return all;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform._children)
            {
                Collect(child._gameObject, all);
            }
        }

        internal static List<Object> FindObjects(Type type, bool activeOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in AllObjects())
            {
                if (go._destroyed || (activeOnly && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        internal static GameObject FindByName(string name)
        {
            if (name.Contains('/'))
            {
                GameObject byPath = FindPath(name.TrimStart('/'));
                return byPath != null && byPath.activeInHierarchy ? byPath : null;
            }
            foreach (GameObject go in AllObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal static GameObject FindPath(string path)
        {
            string[] parts = path.Split('/', 2);
            foreach (GameObject root in Roots)
            {
                if (root.name != parts[0])
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return root;
                }
                Transform t = root.transform.Find(parts[1]);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // ---- activation ----

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go._inScene)
            {
                return;
            }
            if (active)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!go.activeInHierarchy || go._destroyed)
                {
                    return;
                }
                Activate(c);
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child._gameObject._activeSelf && go.activeInHierarchy)
                {
                    ActivateTree(child._gameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                Deactivate(c);
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                DeactivateTree(child._gameObject);
            }
        }

        /// <summary>Awake once, then OnEnable when the script is enabled.</summary>
        internal static void Activate(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            if (!(c is MonoBehaviour b))
            {
                c._awoken = true;
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                Messages.Send(b, "Awake");
                if (b._destroyed || !b.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.enabled && !b._enabledState)
            {
                b._enabledState = true;
                Messages.Send(b, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutine(b, null, null);
                if (b._enabledState)
                {
                    b._enabledState = false;
                    Messages.Send(b, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || b._gameObject == null || !b._gameObject._inScene || !b._gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Activate(b);
            }
            else if (b._enabledState)
            {
                b._enabledState = false;
                Messages.Send(b, "OnDisable");
            }
        }

        // ---- the frame ----

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
            {
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour b && b._enabledState && !b._destroyed)
                    {
                        live.Add(b);
                    }
                }
            }
            return live;
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            WWW.WaitInFlight(10.0);
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                AsyncOperation[] ops = _pendingSceneOps.ToArray();
                _pendingScene = null;
                _pendingSceneOps.Clear();
                LoadSceneNow(scene);
                foreach (AsyncOperation op in ops)
                {
                    op.Finish();
                }
                // As in the engine, a coroutine waiting for the load goes on now: after the new scene's
                // Awake and OnEnable, before its Start.
                foreach (Coroutine co in _coroutines.ToArray())
                {
                    if (!co.Done && co.WaitFor is AsyncOperation waited && Array.IndexOf(ops, waited) >= 0 && Ready(co))
                    {
                        co.EndOfFrame = false;
                        Step(co);
                    }
                }
            }
            EngineHost.RaiseBeforeFrame();
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour b in live)
            {
                if (!b._started && b._enabledState && !b._destroyed)
                {
                    b._started = true;
                    Messages.Send(b, "Start");
                }
            }
            // This frame has no FixedUpdate step and no physics step, unlike Unity's player loop,
            // which calls FixedUpdate zero or more times per frame before Update.
            foreach (MonoBehaviour b in live)
            {
                if (b._started && b._enabledState && !b._destroyed)
                {
                    Messages.Send(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines(false);
            Animator.Advance();
            foreach (MonoBehaviour b in live)
            {
                if (b._started && b._enabledState && !b._destroyed && Messages.Has(b, "LateUpdate"))
                {
                    Messages.Send(b, "LateUpdate");
                }
            }
            RunCoroutines(true);
            RunDestroys();
            PlayerPrefs.Flush();
            Input.EndFrame();
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Exists(e => ReferenceEquals(e.Owner, owner) && e.Method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (!_invokes.Contains(e) || Time.time < e.Time)
                {
                    continue;
                }
                if (e.Owner._destroyed)
                {
                    _invokes.Remove(e);
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Time += e.Repeat;
                }
                else
                {
                    _invokes.Remove(e);
                }
                Messages.Send(e.Owner, e.Method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner._destroyed || owner._gameObject == null || !owner._gameObject._inScene || !owner._gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("[engine] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (ReferenceEquals(c.Owner, owner) && (co == null || ReferenceEquals(c, co)) && (routine == null || ReferenceEquals(c.Routine, routine)))
                {
                    c.Done = true;
                }
            }
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.ReportException(e, co.Owner.GetType().Name + " coroutine");
                    co.Done = true;
                    return;
                }
                if (co.Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        co.Done = true;
                    }
                    continue;
                }
                object current = top.Current;
                co.ResumeFrame = Time.frameCount + 1;
                co.ResumeTime = 0f;
                co.WaitFor = null;
                co.EndOfFrame = false;
                switch (current)
                {
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.ResumeTime = Time.time + wait.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.EndOfFrame = true;
                        co.ResumeFrame = Time.frameCount;
                        return;
                    case Coroutine other:
                        if (!other.Done)
                        {
                            co.WaitFor = other;
                        }
                        return;
                    default:
                        co.WaitFor = current;
                        return;
                }
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.ResumeFrame || Time.time < co.ResumeTime)
            {
                return false;
            }
            switch (co.WaitFor)
            {
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done || co.EndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (co.Owner._destroyed || !co.Owner._gameObject.activeInHierarchy)
                {
                    co.Done = true;
                    continue;
                }
                if (Ready(co))
                {
                    co.EndOfFrame = false;
                    Step(co);
                }
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            if (delay > 0f)
            {
                _delayedDestroy.Add((obj, Time.time + delay));
            }
            else if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        private static void RunDestroys()
        {
            for (int i = _delayedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.time >= _delayedDestroy[i].time)
                {
                    _pendingDestroy.Add(_delayedDestroy[i].target);
                    _delayedDestroy.RemoveAt(i);
                }
            }
            while (_pendingDestroy.Count > 0)
            {
                Object obj = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go._inScene && go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                SendOnDestroy(go);
                Transform t = go.transform;
                if (t._parent != null)
                {
                    t._parent._children.Remove(t);
                    t._parent = null;
                }
                else
                {
                    Roots.Remove(go);
                }
                MarkDestroyed(go);
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform here destroys its whole game object, unlike Unity, which
                // refuses to destroy a Transform component and logs an error instead.
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                if (c._gameObject != null && c._gameObject._inScene && c._gameObject.activeInHierarchy)
                {
                    Deactivate(c);
                }
                if (c is MonoBehaviour b && b._awoken)
                {
                    Messages.Send(b, "OnDestroy");
                }
                c._destroyed = true;
                c._gameObject?._components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutine(mb, null, null);
                    CancelInvoke(mb, null);
                }
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour b && b._awoken && go._inScene)
                {
                    Messages.Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                SendOnDestroy(child._gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour b)
                {
                    StopCoroutine(b, null, null);
                    CancelInvoke(b, null);
                }
            }
            foreach (Transform child in go.transform._children)
            {
                MarkDestroyed(child._gameObject);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject._dontDestroy = true;
            }
        }

        // ---- scenes ----

        internal static void RequestScene(int index, AsyncOperation op)
        {
            if (index < 0 || index >= SceneOrder.Count)
            {
                Console.Error.WriteLine("[engine] Scene with build index " + index + " couldn't be loaded: it is not registered.");
                return;
            }
            RequestScene(SceneOrder[index], op);
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            _pendingScene = name;
            if (op != null)
            {
                _pendingSceneOps.Add(op);
            }
        }

        /// <summary>Drops the scene's roots (those kept with DontDestroyOnLoad stay) and builds the roots registered for the scene.</summary>
        internal static void LoadSceneNow(string name)
        {
            if (!Scenes.TryGetValue(name, out Type[] roots))
            {
                Console.Error.WriteLine("[engine] Scene '" + name + "' couldn't be loaded: it is not registered (EngineHost.RegisterScene).");
                return;
            }
            foreach (GameObject root in Roots.ToArray())
            {
                if (!root._dontDestroy)
                {
                    DestroyNow(root);
                }
            }
            _pendingDestroy.RemoveAll(o => o._destroyed);
            ActiveScene = name;
            ActiveSceneIndex = SceneOrder.IndexOf(name);
            Builder.BuildScene(roots);
        }

        internal static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                DestroyNow(root);
            }
            Roots.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _pendingDestroy.Clear();
            _delayedDestroy.Clear();
            _pendingScene = null;
            _pendingSceneOps.Clear();
            ActiveScene = "";
            ActiveSceneIndex = -1;
        }
    }
}
