// Stand-in for the Unity engine (UnityEngine.Resources): data files from EngineHost.ResourcesPath, and prefabs made from the component class named by the path.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path: data files under EngineHost.ResourcesPath, found by exact name with
    /// each listed extension or else case-insensitively in their folder, and prefabs for a class
    /// name.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] Extensions = { ".json", ".txt", ".bytes", ".xml", ".csv", "" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// TextAsset: the file path.json|.txt|.bytes. ScriptableObject: a new instance filled from path.json.
        /// GameObject or component: a prefab made from the class named by the last part of the path.
        /// Plain Object: the file if there is one, else the prefab. Null when there is nothing.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                return file == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return file == null ? null : LoadScriptable(file, type);
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string className = path.Substring(path.LastIndexOf('/') + 1);
                Type componentType = Builder.FindComponentType(className);
                if (componentType == null)
                {
                    return null;
                }
                // Unity loads a prefab saved under the path; this stub builds one from the
                // component class named by the path's last part instead.
                GameObject prefab = Builder.BuildPrefab(componentType);
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
            }
            return null;
        }

        private static Object LoadScriptable(string file, Type type)
        {
            Object asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, Builder.DataOptions);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(file);
            }
            return asset;
        }

        internal static string FindFile(string path)
        {
            string root = EngineHost.ResourcesPath;
            foreach (string ext in Extensions)
            {
                string candidate = Path.Combine(root, path + ext);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            string dir = Path.GetDirectoryName(Path.Combine(root, path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string wanted = Path.GetFileName(path);
            foreach (string candidate in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(candidate);
                foreach (string ext in Extensions)
                {
                    if (string.Equals(fileName, wanted + ext, StringComparison.OrdinalIgnoreCase))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and returns an operation already done, unlike Unity, which unloads
            // unused assets asynchronously.
            return AsyncOperation.Completed();
        }
    }
}
