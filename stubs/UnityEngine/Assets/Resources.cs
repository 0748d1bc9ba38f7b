// Stand-in for Unity's Resources: what the player registered under a path (prefabs, materials, clips), else a file under
// the game's Resources folder (text as a TextAsset, PNG/JPG as a Texture2D), else a blank placeholder of asked-for art, else null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] artTypes = { "AudioClip", "Texture", "Sprite", "Material", "Font", "Mesh", "AnimationClip" };
        private static string folder;
        private static bool folderSearched;

        // The player registers prefabs and art under their paths; loaded files and placeholders are kept the same way,
        // so a path loads as the same object each time, as in Unity.
        public static void Register(string path, Object obj)
        {
            string key = Key(path);
            List<Object> list;
            if (!registered.TryGetValue(key, out list)) registered[key] = list = new List<Object>();
            list.RemoveAll(o => o.GetType() == obj.GetType());
            list.Add(obj);
            if (obj is GameObject go) go.MakeAsset();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            List<Object> list;
            if (registered.TryGetValue(Key(path), out list))
            {
                Object found = list.FirstOrDefault(o => o != null && type.IsInstanceOfType(o));
                if (found != null) return found;
            }
            // Where neither a registered object nor a file matches, art types come back as a blank
            // placeholder, unlike Unity, which returns null for a path that has no asset; other
            // types still give null.
            Object made = LoadFile(Key(path), type) ?? (IsArt(type) ? Placeholder(type, path) : null);
            if (made != null) Register(path, made);
            return made;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here, unlike Unity, which frees the assets that no object refers
            // to any more.
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        private static string Key(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

        private static Object LoadFile(string path, Type type)
        {
            string dir = Folder();
            if (dir == null) return null;
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = textExtensions.Select(e => Path.Combine(dir, path + e)).FirstOrDefault(File.Exists);
                if (file != null) return new TextAsset(name, File.ReadAllBytes(file));
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                string file = imageExtensions.Select(e => Path.Combine(dir, path + e)).FirstOrDefault(File.Exists);
                if (file != null)
                {
                    var tex = new Texture2D(2, 2);
                    ImageConversion.LoadImage(tex, File.ReadAllBytes(file));
                    tex.name = name;
                    return tex;
                }
            }
            return null;
        }

        private static string Folder()
        {
            if (folderSearched) return folder;
            folderSearched = true;
            string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
            if (!string.IsNullOrEmpty(env)) return folder = env;
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(candidate)) return folder = candidate;
            }
            return null;
        }

        private static bool IsArt(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (t.Namespace == "UnityEngine" && artTypes.Contains(t.Name)) return true;
            return false;
        }

        // Missing art comes back blank, named after the last part of its path.
        private static Object Placeholder(Type type, string path)
        {
            Object art;
            if (typeof(Texture).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(Texture2D))) art = new Texture2D(2, 2);
            else if (type == typeof(Material)) art = new Material(Shader.Find("Standard"));
            else if (type.IsAbstract) return null;
            else art = (Object)Activator.CreateInstance(type, true);
            art.name = Path.GetFileName(Key(path));
            return art;
        }
    }
}
