/*
 * Loads achievement definitions, looks them up by asset name and hands unlock and progress reports
 * to overridable platform hooks. Each `Achievement` asset keeps its per-store ids, plus a cached
 * status that a `SetStatus` overload fills in from Google Play Games or Amazon metadata.
 * `AchievementManager` registers listeners in `Awake` and loads every `Achievement` under the
 * Resources "Achievements" folder in `Start`. It then asks for remote data, but only if the
 * `Platform` singleton reports an authenticated user. Listeners are unregistered in `OnDestroy`.
 * The fetch, unlock, progress and listener hooks are empty here, so a subclass supplies the
 * platform behaviour.
 */
using UnityEngine;

/// <summary>
/// The id fields are set on the asset. Title, hidden, completed and progress change only through
/// `SetStatus` or the `Completed` setter.
/// </summary>
public class Achievement : ScriptableObject
{
    public string ios_id_;
    public string google_id_;
    public string amazon_id_;

    string title_;
    bool hidden_;
    bool completed_;
    float progress_;

    public string Title { get { return title_; } }
    public bool Hidden { get { return hidden_; } }
    public bool Completed { get { return completed_; } set { completed_ = value; } }
    public float Progress { get { return progress_; } }

    /// <summary>
    /// Records whose `achievementId` differs from `google_id_` are ignored, so every record can be
    /// offered to every achievement. State 2 sets hidden and state 0 sets completed. Any other
    /// state, for example 1, clears both flags.
    /// </summary>
    public void SetStatus(GPGAchievementMetadata metadata)
    {
        if (google_id_ != metadata.achievementId)
        {
            return;
        }

        title_ = metadata.name;
        hidden_ = (metadata.state == 2);
        completed_ = (metadata.state == 0);
        progress_ = (float)metadata.progress;
    }

    /// <summary>
    /// Matches on `amazon_id_` and copies the store's flags and progress as given.
    /// </summary>
    public void SetStatus(AGSAchievement metadata)
    {
        if (amazon_id_ != metadata.id)
        {
            return;
        }

        title_ = metadata.title;
        hidden_ = metadata.isHidden;
        completed_ = metadata.isUnlocked;
        progress_ = metadata.progress;
    }
}

public class AchievementManager : ComponentSingleton<AchievementManager>
{
    protected PlatformCallback callback_;
    /// <summary>
    /// Stays null until `loadAchievements` runs, and `GetAchievement` returns null while it is
    /// null.
    /// </summary>
    protected Achievement[] achievements_;
    protected bool fetched_definition_;
    protected bool fetched_status_;

    public PlatformCallback CurrentCallback { set { callback_ = value; } }
    public bool FetchedAchievementDefinition { get { return fetched_definition_; } }
    public bool FetchedAchievementStatus { get { return fetched_status_; } }

    /// <summary>
    /// `registerListeners` runs before `Start`, and `OnDestroy` pairs it with
    /// `unregisterListeners`.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        registerListeners();
    }

    void Start()
    {
        // Load up the local achievements.
        loadAchievements();

        // Skipped when not authenticated, and no completion callback is passed.
        if (ComponentSingleton<Platform>.Instance.IsAuthenticated())
		{
			FetchAchievementData(null);
		}
    }

    void OnDestroy()
    {
        unregisterListeners();
    }

	/// <summary>
	/// Linear search on the asset's `name`. It uses exact string equality and returns the first
	/// match, or null.
	/// </summary>
	public Achievement GetAchievement(string name)
	{
        if (achievements_ == null)
        {
            StaticDbg.__LOG("no achievements found");
            return null;
        }

        // First look through our file version for a match based on the name.
        for (int i = 0; i < achievements_.Length; ++i)
        {
            if(achievements_[i].name == name)
            {
                return achievements_[i];
            }
        }
		
		return null;
    }

    /// <summary>
    /// Returns false and logs an error for an unknown name. True only means the achievement was
    /// handed to `unlockAchievement`.
    /// </summary>
    public bool ReportAchievementDone(string name, bool show_toast)
    {
        Achievement ach = GetAchievement(name);
        if (ach == null)
        {
            Debug.LogError("achievement with name " + name + " does not exist");
            return false;
        }

        unlockAchievement(ach, show_toast);
		return true;
    }

    /// <summary>
    /// Same lookup and failure handling as `ReportAchievementDone`. The value goes to
    /// `setAchievementProgress` unchanged.
    /// </summary>
    public bool ReportAchievementProgress(string name, float value)
    {
        Achievement ach = GetAchievement(name);
        if (ach == null)
        {
            Debug.LogError("achievement with name " + name + " does not exist");
            return false;
        }

        setAchievementProgress(ach, value);
		return true;
    }

    public virtual void FetchAchievementData(PlatformCallback callback)
    {

	}

    public virtual void UpdateAchievementStatus()
    {
        StaticDbg.__LOG("update achievement status base");
    }

    public virtual void ShowAchievementUI()
    {
        StaticDbg.__LOG("ShowAchievementUI base");
    }

    protected virtual void registerListeners()
    {

    }

    protected virtual void unregisterListeners()
    {
        
    }

    protected virtual Achievement GetAchievementByIdentifier(string identifier)
    {
        return null;
    }

    protected virtual void unlockAchievement(Achievement achievement, bool show_toast)
    {

	}

    protected virtual void setAchievementProgress(Achievement achievement, float value)
    {
        
    }

    /// <summary>
    /// `LoadAll` filters by the `Achievement` type. `Array.Resize` on the null field allocates an
    /// array of that length. If nothing is found the array has length zero and every lookup simply
    /// misses.
    /// </summary>
    void loadAchievements()
    {
        Object[] all_achievements = Resources.LoadAll("Achievements", typeof(Achievement));
        if (all_achievements == null)
        {
            StaticDbg.__LOG("Found 0 achievements");
            return;
        }
        System.Array.Resize(ref achievements_, all_achievements.Length);

        for (int i = 0; i < all_achievements.Length; ++i)
        {
            achievements_[i] = all_achievements[i] as Achievement;
        }

        StaticDbg.__LOG("Found " + achievements_.Length + " achievements");
    }
}
