// Stand-in for the Unity engine's Instantiate: a deep copy of an object, its children and components, with references inside the copy pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original)
        {
            return Clone(original, null);
        }

        /// <summary>The copy goes under the parent (keeping its local placement) before it wakes.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(source, map, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map);
            }
            root.name = source.name + "(Clone)";
            if (parent == null)
            {
                World.AddRoot(root);
            }
            else
            {
                root.transform._parent = parent;
                parent._children.Add(root.transform);
                World.SetInScene(root, parent.gameObject._inScene);
            }
            World.ActivationChanged(root, root.activeInHierarchy);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.name, false);
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform st = source.transform;
            Transform ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component cc = copy.NewComponent(c.GetType());
                copy._components.Add(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in st._children)
            {
                GameObject childCopy = CopyTree(child._gameObject, map, pairs);
                childCopy.transform._parent = ct;
                ct._children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// The engine's own components keep all their values; the game's scripts their serialized fields
        /// (the rest as their constructor left it).
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabled = b.enabled;
            }
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (engineType ? f.IsInitOnly : !Builder.IsSerialized(f))
                    {
                        continue;
                    }
                    f.SetValue(to, MapValue(f.GetValue(from), map, 0));
                }
            }
        }

        private static object MapValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            // Nested values more than four levels deep are passed on as the same object rather
            // than copied. Unity's serializer copies nested data further down than this.
            if (type.IsPrimitive || type.IsEnum || depth > 4)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                if (!type.GetElementType().IsPrimitive)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(MapValue(array.GetValue(i), map, depth + 1), i);
                    }
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(MapValue(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsClass && type.IsSerializable && type.Namespace?.StartsWith("System", StringComparison.Ordinal) != true)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        // Each writable, non-primitive field of a nested class is mapped here,
                        // whether or not it is marked for serialization. MemberwiseClone has
                        // already copied the other fields, readonly references included, so the
                        // copy shares those objects with the original. Unity rebuilds a nested
                        // class from its serialized fields only.
                        if (!f.IsStatic && !f.IsInitOnly && !f.FieldType.IsPrimitive)
                        {
                            f.SetValue(copy, MapValue(f.GetValue(value), map, depth + 1));
                        }
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
