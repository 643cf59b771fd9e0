// Stand-in for the Unity engine's Resources: loads assets from the Assets/ folder on disk
// (under UNITY_ASSETS_PATH, else the program's folder): text files give a TextAsset, a .prefab
// view file gives a GameObject template, art gives a blank object of the requested type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".asset", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, string> s_ArtTypes = new Dictionary<string, string>
        {
            { ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".tga", "Texture2D" }, { ".psd", "Texture2D" },
            { ".mat", "Material" }, { ".shader", "Shader" }, { ".wav", "AudioClip" }, { ".mp3", "AudioClip" },
            { ".ogg", "AudioClip" }, { ".anim", "AnimationClip" }, { ".fbx", "Mesh" }, { ".fontsettings", "Font" },
        };

        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
                return string.IsNullOrEmpty(root) ? AppContext.BaseDirectory : root;
            }
        }

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            string file = Path.Combine(Root, assetPath.Replace('\\', '/'));
            return File.Exists(file) ? LoadFile(file, type) : null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only Assets/Resources itself is searched on disk, whereas Unity looks in every
            // folder named Resources in the project.
            string full = Path.Combine(Root, "Assets", "Resources", path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != stem) continue;
                Object asset = LoadFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        static Object LoadFile(string file, Type type)
        {
            type = type ?? typeof(Object);
            string key = file + "|" + type.FullName, ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (s_Cache.TryGetValue(key, out asset) && asset) return asset;
            string stem = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                GameObject root = PrefabFile.Load(file);
                asset = type.IsAssignableFrom(typeof(GameObject)) ? root : (typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : null);
            }
            else if (Array.IndexOf(s_TextExtensions, ext) >= 0 && type.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(stem, File.ReadAllBytes(file));
            else
            {
                string artType;
                Type made = type;
                if (type == typeof(Object) && s_ArtTypes.TryGetValue(ext, out artType)) made = EngineLoop.FindType("UnityEngine." + artType) ?? type;
                // An art file gives an empty object of the requested type, with no pixels, sound
                // or mesh data, unlike Unity, which loads the content.
                if (made.IsAbstract || typeof(Component).IsAssignableFrom(made) || made == typeof(GameObject) || made.GetConstructor(Type.EmptyTypes) == null) return null;
                asset = (Object)Activator.CreateInstance(made);
                asset.name = stem;
                // A data asset written as <Name field="value" .../> gets its fields set.
                if (asset is ScriptableObject && File.ReadAllText(file).TrimStart().StartsWith("<"))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(file);
                    foreach (System.Xml.XmlAttribute a in doc.DocumentElement.Attributes) PrefabFile.Set(asset, a.Name, a.Value, null);
                }
            }
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> e in new List<KeyValuePair<string, Object>>(s_Cache))
                if (ReferenceEquals(e.Value, assetToUnload)) s_Cache.Remove(e.Key);
        }

        /// <summary>
        /// Nothing is freed here and the returned operation is already done, whereas Unity unloads
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }
}
