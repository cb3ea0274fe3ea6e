// Stand-in for Unity's Application (scene table, levels, platform facts) and PlayerPrefs (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // Host: the scene table, index -> a builder that creates the scene's objects.
        public static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();

        /// <summary>
        /// The editor flag, platform, language and reachability are fixed values here, while Unity
        /// reports those of the running device.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = 30;

        public static string persistentDataPath
        {
            get
            {
                // The path comes from an environment variable, else a folder in the user's home,
                // and the folder is created on each read; Unity picks a per-platform folder for
                // the app.
                string p = Environment.GetEnvironmentVariable("QUAVITEC_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quavitec");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// This only prints the address, while Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

        // Destroys every existing GameObject, then builds the scene.
        public static void LoadLevel(int index)
        {
            // Every root object is destroyed at once, with no exception for objects that Unity
            // would keep across loads.
            foreach (Object o in Object.objects_.ToArray())
                if (o is GameObject g && !g.destroyed_ && g.transform.parent_ == null) g.DestroyNow();
            Build(index);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            // This builds the scene right away and returns a finished operation, while Unity loads
            // the scene over later frames.
            Build(index);
            return new AsyncOperation { isDone = true };
        }

        static void Build(int index)
        {
            if (!sceneBuilders.TryGetValue(index, out Action builder))
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            PlayerLoop.Build(builder);
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values_ = new Dictionary<string, object>();
        static string loaded_path_;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        // One line per key: kind (i/f/s), tab, key, tab, value; tabs, newlines and backslashes escaped.
        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (path == loaded_path_) return values_;
                loaded_path_ = path;
                values_.Clear();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[1]), v = Unescape(parts[2]);
                        if (parts[0] == "i") values_[key] = int.Parse(v, CultureInfo.InvariantCulture);
                        else if (parts[0] == "f") values_[key] = float.Parse(v, CultureInfo.InvariantCulture);
                        else values_[key] = v;
                    }
                return values_;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
    }
}
