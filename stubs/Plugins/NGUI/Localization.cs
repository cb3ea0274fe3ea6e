// Stand-in for NGUI's Localization (plug-in not available here).
using System.Collections.Generic;
using UnityEngine;

// Reads "key = value" lines from the language's text file (Resources.Load(language) as TextAsset);
// answers the key itself where there is no entry. The language outlives scene loads, as NGUI's kept instance does.
public class Localization : MonoBehaviour
{
    static Localization instance_;
    static string language_;
    static Dictionary<string, string> entries_ = new Dictionary<string, string>();
    static HashSet<string> missing_logged_ = new HashSet<string>();

    public static Localization instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = Object.FindObjectOfType(typeof(Localization)) as Localization;
                if (instance_ == null)
                {
                    // This object is not kept across scene loads, unlike NGUI's, which marks it
                    // DontDestroyOnLoad. After a load the next call makes a new one, while the
                    // static language and entries carry over.
                    instance_ = new GameObject("Localization").AddComponent<Localization>();
                }
            }
            return instance_;
        }
    }

    public string currentLanguage
    {
        get
        {
            if (language_ == null)
            {
                Load("English");
            }
            return language_;
        }
        set
        {
            if (value != language_)
            {
                Load(value);
            }
        }
    }

    protected void Awake()
    {
        if (instance_ == null)
        {
            instance_ = this;
        }
    }

    public string Get(string key)
    {
        string value;
        if (currentLanguage != null && key != null && entries_.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    public static string Localize(string key)
    {
        return instance.Get(key);
    }

    static void Load(string language)
    {
        language_ = language;
        entries_.Clear();
        TextAsset asset = Resources.Load(language) as TextAsset;
        if (asset == null)
        {
            if (missing_logged_.Add(language))
            {
                Debug.LogWarning("Localization: no language file for " + language + ", keys answer themselves");
            }
            return;
        }
        foreach (string raw in asset.text.Split('\n'))
        {
            string line = raw.Trim();
            int eq = line.IndexOf('=');
            if (line.Length == 0 || line.StartsWith("//") || eq <= 0)
            {
                continue;
            }
            entries_[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
    }
}
