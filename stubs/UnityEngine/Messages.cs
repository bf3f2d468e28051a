// Stand-in for the Unity engine's messaging: calls Awake, Start, Update, OnMouseDown... by name through reflection, like the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, Type[]> _required = new Dictionary<Type, Type[]>();

        /// <summary>The method of that name on the type or its bases taking argCount parameters (-1: any count), or null.</summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            lock (_methods)
            {
                if (_methods.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && (argCount < 0 || m.GetParameters().Length == argCount))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                _methods[key] = found;
                return found;
            }
        }

        internal static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name, -1) != null;
        }

        /// <summary>Sends the message; an exception inside is logged, as the engine does, and the frame goes on.</summary>
        internal static void Send(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name, args.Length);
            if (m == null && args.Length > 0)
            {
                m = Find(c.GetType(), name, 0);
                args = Array.Empty<object>();
            }
            if (m == null)
            {
                return;
            }
            Invoke(c, m, args);
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name, 0);
            return m == null ? null : Invoke(c, m, Array.Empty<object>());
        }

        internal static object Invoke(Component c, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                EngineHost.ReportException(e.InnerException ?? e, c.GetType().Name + "." + m.Name);
                return null;
            }
            catch (ArgumentException e)
            {
                EngineHost.ReportException(e, c.GetType().Name + "." + m.Name);
                return null;
            }
            // Only Start, Awake and OnMouse* methods have a returned IEnumerator run as a
            // coroutine. In Unity, messages such as OnCollisionEnter can also be coroutines, but
            // here their enumerator is returned without being started.
            if (result is IEnumerator routine && c is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator) && IsMessage(m.Name))
            {
                World.StartCoroutine(mb, routine);
                return null;
            }
            return result;
        }

        private static bool IsMessage(string name)
        {
            return name == "Start" || name.StartsWith("OnMouse", StringComparison.Ordinal) || name == "Awake";
        }

        /// <summary>The component types named by [RequireComponent] on the type and its bases.</summary>
        internal static Type[] RequiredComponents(Type type)
        {
            lock (_required)
            {
                if (_required.TryGetValue(type, out Type[] cached))
                {
                    return cached;
                }
                List<Type> found = new List<Type>();
                for (Type t = type; t != null; t = t.BaseType)
                {
                    foreach (CustomAttributeData a in t.GetCustomAttributesData())
                    {
                        if (a.AttributeType.Name != "RequireComponent")
                        {
                            continue;
                        }
                        foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
                        {
                            if (arg.Value is Type required && required != type && !found.Contains(required))
                            {
                                found.Add(required);
                            }
                        }
                    }
                }
                Type[] result = found.ToArray();
                _required[type] = result;
                return result;
            }
        }
    }
}
