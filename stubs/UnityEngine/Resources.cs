// Stand-in for Unity's Resources and TextAsset: assets registered by the host, or text files shipped with the game (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string text_;
        public TextAsset() { text_ = ""; }
        internal TextAsset(string text) { text_ = text; }
        public string text { get { return text_; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text_); } }
    }

    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> assets_ = new List<KeyValuePair<string, Object>>();

        // Host: registers an asset under a path (without extension), as if it were in a Resources folder.
        public static void Register(string path, Object asset) { assets_.Add(new KeyValuePair<string, Object>(path, asset)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var kv in assets_)
                if (kv.Key == path && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value)) return kv.Value;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            // Only .txt files are found here, while Unity also loads TextAssets from other text
            // extensions such as .json, .xml or .bytes.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file)) return null;
            var ta = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            Register(path, ta);
            return ta;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var res = new List<Object>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (var kv in assets_)
                if ((kv.Key == path || path.Length == 0 || kv.Key.StartsWith(prefix)) && kv.Value && systemTypeInstance.IsInstanceOfType(kv.Value))
                    res.Add(kv.Value);
            return res.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindAll(type); }
        /// <summary>
        /// Does nothing here, while Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
