// Stand-in for the Unity engine's scene and prefab files: an object is made from its component's class, its serialized references filled with placeholders or the scene's controllers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    internal static class Builder
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>Placeholders' own references are filled this many levels below the object made from the class...</summary>
        private const int FillDepth = 3;
        /// <summary>...while one object made from a class has fewer placeholders than this.</summary>
        private const int PlaceholderBudget = 2000;
        private static int _placeholders;
        private static int _prefabs;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private static readonly HashSet<Type> _building = new HashSet<Type>();
        private static readonly List<Component> _chain = new List<Component>();
        private static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();
        /// <summary>Reference fields a data file sets to null on purpose (an empty inspector slot): left empty.</summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>> _dataNulls = new System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>>();
        internal static readonly JsonSerializerOptions DataOptions = CreateOptions();
        /// <summary>Data references "scene:Root/Child" of the scene being made, set once all its roots are filled.</summary>
        private static readonly List<Action<List<Component>>> _sceneReferences = new List<Action<List<Component>>>();

        private static JsonSerializerOptions CreateOptions()
        {
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                IncludeFields = true,
                PropertyNameCaseInsensitive = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip
            };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }

        /// <summary>The types of an assembly that load (a type whose dependency is missing is left out).</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        /// <summary>The component class of that name in the loaded assemblies, or null.</summary>
        internal static Type FindComponentType(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out Type cached))
                {
                    return cached;
                }
                Type found = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in LoadableTypes(assembly))
                    {
                        if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found != null)
                {
                    _types[name] = found;
                }
                return found;
            }
        }

        private static Component Make(Type componentType)
        {
            GameObject go = new GameObject(componentType.Name, false);
            Component c = go.AddComponent(componentType);
            ApplyData(c);
            return c;
        }

        /// <summary>A prefab (an asset outside the scene: no messages until it is instantiated).</summary>
        internal static GameObject BuildPrefab(Type componentType)
        {
            Component c = Make(componentType);
            _building.Add(componentType);
            _prefabs++;
            List<Component> chain = new List<Component>(_chain);
            _chain.Clear();
            try
            {
                FillAll(c, 0, null);
            }
            finally
            {
                _building.Remove(componentType);
                _prefabs--;
                _chain.AddRange(chain);
            }
            return c.gameObject;
        }

        /// <summary>
        /// A reference field named "&lt;X&gt;Prefab" points at a prefab: of the class X for a GameObject field, of the field's
        /// own class for a component field (null when there is no such class, or it is being made already).
        /// </summary>
        private static Type PrefabTypeFor(FieldInfo f)
        {
            string name = f.Name.TrimStart('_');
            if (!name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) || name.Length <= 6)
            {
                return null;
            }
            Type type = null;
            if (f.FieldType == typeof(GameObject))
            {
                string className = name.Substring(0, name.Length - 6);
                type = FindComponentType(char.ToUpperInvariant(className[0]) + className.Substring(1));
            }
            else if (CanMake(f.FieldType))
            {
                type = f.FieldType;
            }
            return type == null || _building.Contains(type) ? null : type;
        }

        internal static GameObject CreateInScene(Type componentType)
        {
            Component c = Make(componentType);
            FillAll(c, 0, null);
            Place(c.gameObject);
            return c.gameObject;
        }

        /// <summary>Makes all the roots first, so that each can be given the scene's one controller of a type, then wakes them in order.</summary>
        internal static void BuildScene(Type[] rootTypes)
        {
            List<Component> roots = new List<Component>();
            foreach (Type t in rootTypes)
            {
                roots.Add(Make(t));
            }
            foreach (Component c in roots)
            {
                FillAll(c, 0, roots);
            }
            foreach (Action<List<Component>> set in _sceneReferences)
            {
                set(roots);
            }
            _sceneReferences.Clear();
            foreach (Component c in roots)
            {
                Place(c.gameObject);
            }
        }

        private static void Place(GameObject go)
        {
            World.AddRoot(go);
            World.ActivationChanged(go, go.activeInHierarchy);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsStatic || f.IsNotSerialized)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (f.IsPublic)
            {
                return true;
            }
            foreach (CustomAttributeData a in f.CustomAttributes)
            {
                if (a.AttributeType.Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The serialized fields of the game's own classes (the engine's own types are left out).</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != EngineAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (IsSerialized(f))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        private static readonly HashSet<GameObject> _pathParents = new HashSet<GameObject>();

        private static GameObject Placeholder(GameObject parent, string name)
        {
            // "Layout/Button": the child goes under the owner's child of that name, e.g. a button inside a layout.
            // A parent made here first is the one that its own field gets later.
            int slash = name.LastIndexOf('/');
            if (slash > 0)
            {
                Transform under = parent.transform.Find(name.Substring(0, slash));
                if (under == null)
                {
                    under = Placeholder(parent, name.Substring(0, slash)).transform;
                    _pathParents.Add(under.gameObject);
                }
                parent = under.gameObject;
                name = name.Substring(slash + 1);
            }
            else
            {
                Transform made = parent.transform.Find(name);
                if (made != null && _pathParents.Remove(made.gameObject))
                {
                    return made.gameObject;
                }
            }
            _placeholders++;
            GameObject child = new GameObject(name, false);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Component PlaceholderComponent(GameObject parent, string name, Type type, int level, List<Component> candidates)
        {
            if (type == typeof(Transform))
            {
                return Placeholder(parent, name).transform;
            }
            GameObject child = Placeholder(parent, name);
            Component c = child.AddComponent(type);
            ApplyData(c);
            if (level < FillDepth && _placeholders < PlaceholderBudget)
            {
                Fill(c, level + 1, candidates);
            }
            return c;
        }

        private static bool CanMake(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        /// <summary>The component class to put on a placeholder for a field of that type: the type itself, or for an abstract type its one concrete subclass (null when there is none or several).</summary>
        private static Type Concrete(Type type)
        {
            if (CanMake(type))
            {
                return type;
            }
            if (!typeof(Component).IsAssignableFrom(type) || !type.IsAbstract)
            {
                return null;
            }
            lock (_concrete)
            {
                if (_concrete.TryGetValue(type, out Type cached))
                {
                    return cached;
                }
                Type found = null;
                int count = 0;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic || !ReferencesEngine(assembly))
                    {
                        continue;
                    }
                    foreach (Type t in LoadableTypes(assembly))
                    {
                        if (type.IsAssignableFrom(t) && CanMake(t))
                        {
                            found = t;
                            count++;
                        }
                    }
                }
                Type result = count == 1 ? found : null;
                _concrete[type] = result;
                return result;
            }
        }

        private static bool ReferencesEngine(Assembly assembly)
        {
            if (assembly == EngineAssembly)
            {
                return true;
            }
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                if (name.Name == EngineAssembly.GetName().Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The one controller of that game type in the scene (or among the roots being made), or null. Controllers are
        /// the components on root objects (the scene's roots, the boot object) and on the direct children of a root kept
        /// across scenes (the boot object's services); placeholders and other parts are never shared. Not for prefabs:
        /// an asset does not point into a scene.
        /// </summary>
        private static Component FindSingle(Type type, List<Component> candidates)
        {
            if (type.Assembly == EngineAssembly || _prefabs > 0)
            {
                return null;
            }
            Component single = null;
            int count = 0;
            foreach (Object o in World.FindObjects(type, false))
            {
                Transform parent = ((Component)o).transform.parent;
                if (parent == null || (parent.parent == null && parent.gameObject._dontDestroy))
                {
                    single = (Component)o;
                    count++;
                }
            }
            if (candidates != null)
            {
                foreach (Component root in candidates)
                {
                    foreach (Component c in root.gameObject.GetComponents<Component>())
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            single = c;
                            count++;
                        }
                    }
                }
            }
            return count == 1 ? single : null;
        }

        /// <summary>Fills the component made from the class and the ones added with it ([RequireComponent]).</summary>
        private static void FillAll(Component component, int level, List<Component> candidates)
        {
            foreach (Component c in component.gameObject._components.ToArray())
            {
                if (c != component && c.GetType().Assembly != EngineAssembly)
                {
                    ApplyData(c);
                }
                Fill(c, level, candidates);
            }
        }

        /// <summary>Gives each null serialized field a value: the scene's controller or a placeholder child for references, empty strings and collections, new plain serializable objects.</summary>
        internal static void Fill(Component component, int level, List<Component> candidates)
        {
            if (_chain.Count == 0)
            {
                _placeholders = 0;
            }
            _chain.Add(component);
            try
            {
                FillFields(component, level, candidates);
            }
            finally
            {
                _chain.RemoveAt(_chain.Count - 1);
            }
        }

        /// <summary>The nearest object being filled (the owner chain) of that type: a part's reference back to its whole.</summary>
        private static Component FromChain(Type type)
        {
            for (int i = _chain.Count - 1; i >= 0; i--)
            {
                if (type.IsInstanceOfType(_chain[i]))
                {
                    return _chain[i];
                }
            }
            return null;
        }

        private static void FillFields(Component component, int level, List<Component> candidates)
        {
            GameObject go = component.gameObject;
            foreach (FieldInfo f in SerializedFields(component.GetType()))
            {
                object value = f.GetValue(component);
                if (value != null || (_dataNulls.TryGetValue(component, out HashSet<string> nulls) && nulls.Contains(f.Name)))
                {
                    continue;
                }
                Type ft = f.FieldType;
                Type prefabType = PrefabTypeFor(f);
                if (prefabType != null)
                {
                    GameObject prefab = BuildPrefab(prefabType);
                    f.SetValue(component, ft == typeof(GameObject) ? prefab : (object)prefab.GetComponent(ft));
                }
                else if (ft == typeof(GameObject))
                {
                    f.SetValue(component, Placeholder(go, f.Name));
                }
                else if (Concrete(ft) != null)
                {
                    Component single = FindSingle(ft, candidates) ?? (ft.Assembly != EngineAssembly ? FromChain(ft) : null);
                    f.SetValue(component, single ?? PlaceholderComponent(go, f.Name, Concrete(ft), level, candidates));
                }
                else
                {
                    object plain = NewPlain(ft, 0);
                    if (plain != null)
                    {
                        f.SetValue(component, plain);
                    }
                }
            }
        }

        /// <summary>The value the engine gives a serialized plain field: "" for strings, empty arrays and lists, new [Serializable] objects.</summary>
        private static object NewPlain(Type ft, int depth)
        {
            if (ft == typeof(string))
            {
                return "";
            }
            if (ft.IsArray)
            {
                return Array.CreateInstance(ft.GetElementType(), 0);
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (ft.Assembly == EngineAssembly && ft.IsClass && !ft.IsAbstract && !typeof(Component).IsAssignableFrom(ft)
                && ft != typeof(GameObject) && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                // an engine asset or value the inspector always holds: AnimationCurve, AudioClip, Font, Material...
                return Activator.CreateInstance(ft);
            }
            if (depth < 3 && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft)
                && !typeof(Delegate).IsAssignableFrom(ft) && ft.Namespace?.StartsWith("System", StringComparison.Ordinal) != true
                && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(ft);
                foreach (FieldInfo f in ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(f) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        object inner = NewPlain(f.FieldType, depth + 1);
                        if (inner != null)
                        {
                            f.SetValue(o, inner);
                        }
                    }
                }
                return o;
            }
            return null;
        }

        // ---- inspector values from data files: <ResourcesPath>/Inspector/<ClassName>.json ----

        /// <summary>
        /// Sets the fields named in Inspector/&lt;ClassName&gt;.json. Plain values are read as JSON of the field's type.
        /// For references: "prefab:ClassName" is a prefab made from that class, "new:ClassName" a child made from that class,
        /// "self" a component on the object itself, another string a placeholder child of that (a path "A/B" puts it under the child A)
        /// name, an object {"name": ..., "active": false, "field": value, ...} a child with its own values (and starting
        /// hidden with "active": false); a list of these (or a count)
        /// fills an array or list of references.
        /// </summary>
        internal static void ApplyData(Component component)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, "Inspector", component.GetType().Name + ".json");
            if (!File.Exists(file))
            {
                return;
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            List<FieldInfo> fields = SerializedFields(component.GetType());
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                FieldInfo f = fields.Find(x => x.Name == p.Name) ?? fields.Find(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (f == null && p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("new", out _))
                {
                    // "Name": {"new": "tk2dUIItem", ...}: a child that no field names, made with its class and values,
                    // e.g. a button that reaches its handler through tk2d's send message.
                    ReadReference(component.gameObject, p.Name, typeof(GameObject), p.Value);
                    continue;
                }
                if (f == null)
                {
                    Console.Error.WriteLine("[engine] " + file + ": no serialized field '" + p.Name + "'");
                    continue;
                }
                f.SetValue(component, ReadValue(component.gameObject, f.Name, f.FieldType, p.Value));
                if (p.Value.ValueKind == JsonValueKind.Null || DeferSceneReference(p.Value, f.FieldType, v => f.SetValue(component, v)))
                {
                    _dataNulls.GetOrCreateValue(component).Add(f.Name);
                }
            }
        }

        private static bool IsReference(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        private static object ReadValue(GameObject owner, string fieldName, Type type, JsonElement value)
        {
            if (IsReference(type))
            {
                return ReadReference(owner, fieldName, type, value);
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && IsReference(element))
            {
                List<object> items = new List<object>();
                if (value.ValueKind == JsonValueKind.Number)
                {
                    for (int i = 0; i < value.GetInt32(); i++)
                    {
                        items.Add(ReadReference(owner, fieldName + "_" + i, element, default(JsonElement)));
                    }
                }
                else
                {
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        items.Add(ReadReference(owner, fieldName + "_" + items.Count, element, item));
                    }
                }
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                    if (value.ValueKind == JsonValueKind.Array)
                    {
                        int at = i;
                        DeferSceneReference(value[i], element, v => list[at] = v);
                    }
                }
                return list;
            }
            if (value.ValueKind == JsonValueKind.Object && HoldsReferences(type, 0))
            {
                return ReadPlain(owner, fieldName, type, value);
            }
            if (value.ValueKind == JsonValueKind.Array && element != null && HoldsReferences(element, 0))
            {
                // [{"rewards": 2}, ...]: each item a plain object whose references are made under the owner ("<field>_<i>/...").
                IList list = type.IsArray ? Array.CreateInstance(element, value.GetArrayLength()) : (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    object plain = item.ValueKind == JsonValueKind.Object ? ReadPlain(owner, fieldName + "_" + i, element, item) : item.Deserialize(element, DataOptions);
                    if (type.IsArray)
                    {
                        list[i] = plain;
                    }
                    else
                    {
                        list.Add(plain);
                    }
                    i++;
                }
                return list;
            }
            return value.Deserialize(type, DataOptions);
        }

        /// <summary>A [Serializable] plain class of the game (not an engine object) with a reference among its fields, or in a plain class inside it.</summary>
        private static bool HoldsReferences(Type type, int depth)
        {
            if (depth >= 3 || !type.IsClass || type.IsAbstract || !type.IsSerializable || typeof(Object).IsAssignableFrom(type)
                || type.Namespace?.StartsWith("System", StringComparison.Ordinal) == true || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return false;
            }
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type ft = f.FieldType;
                Type element = ft.IsArray ? ft.GetElementType()
                    : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
                if (IsReference(element) || HoldsReferences(element, depth + 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A plain object read field by field like a component's inspector values: its references are made under the owner,
        /// named "&lt;path&gt;/&lt;field&gt;" where the data gives no name; fields not given get the engine's plain values.
        /// </summary>
        private static object ReadPlain(GameObject owner, string path, Type type, JsonElement value)
        {
            object o = Activator.CreateInstance(type);
            List<FieldInfo> fields = SerializedFields(type);
            foreach (JsonProperty p in value.EnumerateObject())
            {
                FieldInfo f = fields.Find(x => x.Name == p.Name) ?? fields.Find(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (f == null)
                {
                    Console.Error.WriteLine("[engine] " + type.Name + " (" + owner.name + "/" + path + "): no serialized field '" + p.Name + "'");
                    continue;
                }
                f.SetValue(o, ReadValue(owner, path + "/" + f.Name, f.FieldType, p.Value));
            }
            foreach (FieldInfo f in fields)
            {
                if (f.GetValue(o) == null && !IsReference(f.FieldType))
                {
                    object plain = NewPlain(f.FieldType, 1);
                    if (plain != null)
                    {
                        f.SetValue(o, plain);
                    }
                }
            }
            return o;
        }

        /// <summary>
        /// "scene:Root/Child": an object of the scene being made outside the owner (another root's part, or the root a
        /// button's messages go to), set once all the scene's roots are filled, before they wake. True when the value is one.
        /// </summary>
        private static bool DeferSceneReference(JsonElement value, Type type, Action<object> set)
        {
            if (!IsSceneReference(value))
            {
                return false;
            }
            string[] path = value.GetString().Substring(6).Split('/', 2);
            _sceneReferences.Add(roots =>
            {
                Component root = roots.Find(r => r.name == path[0]);
                Transform found = root == null || path.Length == 1 ? root?.transform : root.transform.Find(path[1]);
                if (found == null)
                {
                    Console.Error.WriteLine("[engine] no object '" + string.Join("/", path) + "' in the scene");
                }
                set(found == null ? null : type == typeof(GameObject) ? found.gameObject : (object)found.GetComponent(type));
            });
            return true;
        }

        private static bool IsSceneReference(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.String && value.GetString().StartsWith("scene:", StringComparison.Ordinal);
        }

        private static object ReadReference(GameObject owner, string fieldName, Type type, JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Null || IsSceneReference(value))
            {
                return null;
            }
            if (value.ValueKind == JsonValueKind.Object && (type == typeof(GameObject) || Concrete(type) != null))
            {
                // {"name": "Child", "active": false, "field": value, ...}: one object's own values, e.g. which variant a
                // button is for, or a part that starts hidden until the code shows it. "new": the class it carries (a list:
                // the first takes the values, the others are added beside it), e.g. a GameObject field's button; "children":
                // blank children that the code reaches by index.
                GameObject child = Placeholder(owner, value.TryGetProperty("name", out JsonElement name) ? name.GetString() : fieldName);
                if (value.TryGetProperty("active", out JsonElement active))
                {
                    child.SetActive(active.GetBoolean());
                }
                if (value.TryGetProperty("children", out JsonElement children))
                {
                    foreach (JsonElement blank in children.EnumerateArray())
                    {
                        Placeholder(child, blank.GetString());
                    }
                }
                bool named = value.TryGetProperty("new", out JsonElement classes);
                string[] classNames = !named ? new string[0] : classes.ValueKind == JsonValueKind.Array ? classes.Deserialize<string[]>() : new[] { classes.GetString() };
                if (type == typeof(GameObject) && !named)
                {
                    return child;
                }
                Component made = child.AddComponent(named ? FindComponentType(classNames[0]) : Concrete(type));
                ApplyData(made);
                List<FieldInfo> fields = SerializedFields(made.GetType());
                foreach (JsonProperty p in value.EnumerateObject())
                {
                    // a stand-in's own values too, e.g. tk2d's send-message wiring
                    FieldInfo f = fields.Find(x => x.Name == p.Name) ?? made.GetType().GetField(p.Name);
                    if (f != null)
                    {
                        f.SetValue(made, ReadValue(child, f.Name, f.FieldType, p.Value));
                        if (DeferSceneReference(p.Value, f.FieldType, v => f.SetValue(made, v)))
                        {
                            _dataNulls.GetOrCreateValue(made).Add(f.Name);
                        }
                    }
                }
                Fill(made, FillDepth, null);
                for (int i = 1; i < classNames.Length; i++)
                {
                    Component beside = child.AddComponent(FindComponentType(classNames[i]));
                    ApplyData(beside);
                    Fill(beside, FillDepth, null);
                }
                return type == typeof(GameObject) ? child : (object)child.GetComponent(type);
            }
            string text = value.ValueKind == JsonValueKind.String ? value.GetString() : fieldName;
            GameObject go;
            if (text == "self" && type != typeof(GameObject) && Concrete(type) != null)
            {
                // "self": a component on the object itself, e.g. the Animator whose clips call the script's methods.
                return owner.GetComponent(type) ?? owner.AddComponent(Concrete(type));
            }
            if (text.StartsWith("prefab:", StringComparison.Ordinal))
            {
                Type prefabType = FindComponentType(text.Substring(7));
                if (prefabType == null)
                {
                    Console.Error.WriteLine("[engine] no component class '" + text.Substring(7) + "' for a prefab");
                    return null;
                }
                if (_building.Contains(prefabType))
                {
                    return null;
                }
                go = BuildPrefab(prefabType);
            }
            else if (text.StartsWith("new:", StringComparison.Ordinal))
            {
                // "new:ClassName": a child (named after the field) made from that class, e.g. a button carrying its controller.
                go = Placeholder(owner, fieldName);
                Type madeType = FindComponentType(text.Substring(4));
                if (madeType != null)
                {
                    Component made = go.AddComponent(madeType);
                    ApplyData(made);
                    Fill(made, FillDepth, null);
                }
            }
            else
            {
                go = Placeholder(owner, text);
                if (type != typeof(GameObject) && type != typeof(Transform) && Concrete(type) != null)
                {
                    Component c = go.AddComponent(Concrete(type));
                    ApplyData(c);
                    Fill(c, FillDepth, null);
                }
            }
            if (type == typeof(GameObject))
            {
                return go;
            }
            return go.GetComponent(type);
        }
    }
}
