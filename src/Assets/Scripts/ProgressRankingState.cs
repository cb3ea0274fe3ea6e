/*
 * Leaderboard table with three tabs, country, global and friends, fed by the Leaderboard
 * singleton's download events. Each successful download copies that score list, plus the user's
 * own score for global and country, into local lists and sets update_gui_. Update then clears the
 * table and rebuilds it on the next frame for the current tab. CreateEntries shows at most ten
 * rows by cloning row 0 at 44-unit steps, fills in name, score, flag or picture, highlights the
 * signed-in user, and puts the user's score in bottom_entry_ when it is not among the rows.
 * buttons_ is indexed by enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenKit;
using UnityEngine;

public class ProgressRankingState : CustomMonoBehaviour
{
    /// <summary>
    /// The values double as indexes into buttons_: Country 0, Global 1, Friends 2, so the buttons
    /// must be assigned in that order.
    /// </summary>
    public enum RankingSubstate
    {
        Country,
        Global,
        Friends
    }

    /// <summary>
    /// Cap on visible rows; entries past ten are dropped even when the list is longer.
    /// </summary>
    private const int numEntriesToDisplay = 10;
    public RankingEntry[] ranking_entries_;
    public RankingEntry bottom_entry_;
    private RankingSubstate ranking_state_;

    private List<OKScore> DownloadedScoresGlobal
    {
        get; set;
    }

    private List<OKScore> DownloadedScoresCountry
    {
        get; set;
    }

    private List<OKScore> DownloadedScoresFriends
    {
        get; set;
    }

    private OKScore UserScoreGlobal
    {
        get; set;
    }

    private OKScore UserScoreCountry
    {
        get; set;
    }

    private RankingSubstate RankingState
    {
        get
        {
            return ranking_state_;
        }
        set
        {
            ranking_state_ = value;
        }
    }

    public ButtonSelector[] buttons_;

    /// <summary>
    /// Subscribes in Awake rather than OnEnable, so downloads that finish while this screen is
    /// hidden still refresh the cached lists.
    /// </summary>
    public void Awake()
    {
        StaticDbg.__LOG("Setting up leaderboard callbacks.");
        ComponentSingleton<Leaderboard>.Instance.OnUserLoggedIn += new Action(onUserLoggedIn);
        ComponentSingleton<Leaderboard>.Instance.OnUserFailedLoggedIn += new Action(onUserFailedLoggedIn);
        ComponentSingleton<Leaderboard>.Instance.OnDownloadedGlobalScores += new Leaderboard.downloadCompletedDelegate(OnDownloadedGlobalScores);
        ComponentSingleton<Leaderboard>.Instance.OnDownloadedFriendsScores += new Leaderboard.downloadCompletedDelegate(OnDownloadedFriendsScores);
        ComponentSingleton<Leaderboard>.Instance.OnDownloadedCountryScores += new Leaderboard.downloadCompletedDelegate(OnDownloadedCountryScores);

        // The lists start empty so CreateEntries can AddRange them before any download has
        // completed.
        RankingState = RankingSubstate.Global;
        DownloadedScoresGlobal = new List<OKScore>();
        DownloadedScoresFriends = new List<OKScore>();
        DownloadedScoresCountry = new List<OKScore>();
    }

    public void OnEnable()
    {
        for (int i = 0; i < buttons_.Length; ++i)
        {
            buttons_[i].SetSelected((int)RankingState == i);
        }

        // When a session already exists, downloads are requested directly instead of waiting for a
        // login event.
        if (ComponentSingleton<Leaderboard>.Instance.IsLoggedIn)
        {
            onUserLoggedIn();
        }

        RefreshFromContent();
    }

    private void OnDisable()
    {
        // Hides the clones on leaving the screen; they are reused by the next rebuild.
        ClearTable();
    }

    private bool update_gui_ = false;
    private void Update()
    {
        if (update_gui_)
        {
            update_gui_ = false;
            ClearTable();
            CreateEntries(RankingState);
        }
    }

    public void RefreshFromContent()
    {
        update_gui_ = true;
    }

    void onUserLoggedIn()
    {
        StaticDbg.__LOG("ProgressRankingState - onUserLoggedIn()");
        ComponentSingleton<Leaderboard>.Instance.downloadScores();
    }

    void onUserFailedLoggedIn()
    {
        StaticDbg.__LOG("ProgressRankingState - onUserFailedLoggedIn() -  user failed ot loh into ok and fb");
        // The connection prompt is shown only outside the editor.
        if (!UnityEngine.Application.isEditor)
        {
            ComponentSingleton<SkiMenuSceneState>.Instance.showConnectionMesage();
        }
    }

    void OnDownloadedGlobalScores(bool success)
    {
        StaticDbg.__LOG("ProgressRankingState.OnDownloadedGlobalScores(" + success + ")");

        if (success)
        {
            // A new list holding the leaderboard's current entries replaces the cached one; a
            // failed download keeps the previous list and user score.
            DownloadedScoresGlobal = new List<OKScore>();
            if (ComponentSingleton<Leaderboard>.Instance.GlobalScores != null && ComponentSingleton<Leaderboard>.Instance.GlobalScores.Count > 0)
            {
                DownloadedScoresGlobal.AddRange(ComponentSingleton<Leaderboard>.Instance.GlobalScores);
            }
            UserScoreGlobal = ComponentSingleton<Leaderboard>.Instance.UserScoreGlobal;
            RefreshFromContent();
            QuavitecMain.EvaluateRankingsAchivements();
        }
    }

    void OnDownloadedFriendsScores(bool success)
    {
        StaticDbg.__LOG("ProgressRankingState.OnDownloadedFriendsScores(" + success + ")");

        if (success)
        {
            DownloadedScoresFriends = new List<OKScore>();
            if (ComponentSingleton<Leaderboard>.Instance.FriendScores != null && ComponentSingleton<Leaderboard>.Instance.FriendScores.Count > 0)
            {
                DownloadedScoresFriends.AddRange(ComponentSingleton<Leaderboard>.Instance.FriendScores);
            }
            RefreshFromContent();
            QuavitecMain.EvaluateRankingsAchivements();
        }
    }

    void OnDownloadedCountryScores(bool success)
    {
        StaticDbg.__LOG("ProgressRankingState.OnDownloadedCountryScores(" + success + ")");

        if (success)
        {
            DownloadedScoresCountry = new List<OKScore>();
            if (ComponentSingleton<Leaderboard>.Instance.CountryScores != null && ComponentSingleton<Leaderboard>.Instance.CountryScores.Count > 0)
            {
                DownloadedScoresCountry.AddRange(ComponentSingleton<Leaderboard>.Instance.CountryScores);
            }
            UserScoreCountry = ComponentSingleton<Leaderboard>.Instance.UserScoreCountry;
            RefreshFromContent();
            QuavitecMain.EvaluateRankingsAchivements();
        }
    }

    void ClearTable()
    {
        // Index 0 is the template row and is only un-highlighted, never hidden. Rows from index 1
        // up have their picture coroutines stopped before they are deactivated.
        ranking_entries_[0].setHighlighted(false);
        for (int i = 1; i < ranking_entries_.Length; ++i)
        {
            if (ranking_entries_[i] != null)
            {
                ranking_entries_[i].StopAllCoroutines();
                ranking_entries_[i].gameObject.SetActive(false);
            }
        }
    }

    void CreateEntries(RankingSubstate ranking_state)
    {
        var userList = new List<OKScore>();
        OKScore UserScore = null;
        switch (ranking_state)
        {
            // The friends tab pairs the friends list with the global user score.
            case RankingSubstate.Friends: userList.AddRange(DownloadedScoresFriends); UserScore = UserScoreGlobal; break;
            case RankingSubstate.Global: userList.AddRange(DownloadedScoresGlobal); UserScore = UserScoreGlobal; break;
            case RankingSubstate.Country: userList.AddRange(DownloadedScoresCountry); UserScore = UserScoreCountry; break;
        }

        int user_entry_index = -1;
        List<OKScore> list = new List<OKScore>();
        // The downloaded list is shown as it is when there is no user score or the tab is global
        // or country; only the friends tab merges the user's score in by value.
        if (UserScore == null || ranking_state != RankingSubstate.Friends)
        {
            if (userList != null)
                list = userList;
            else
                StaticDbg.__LOG("no scores");
        }
        else
        {
            // A single friend with a score at least the user's becomes row 0 and the user row 1; a
            // single lower-scoring friend goes through the loop below instead.
            if (userList.Count == 1 && userList[0].scoreValue >= UserScore.scoreValue)
            {
                list.Add(userList[0]);
                user_entry_index = list.Count;
                list.Add(UserScore);
            }
            else
            {
                // Stops at the first friend scoring below the user, or at the end when i equals
                // Count. Example: friends 900, 700, 500 and user 600 give i = 2, rows 900, 700,
                // the user at index 2, then 500.
                for (int i = 0; i <= userList.Count; ++i)
                {
                    if (i == userList.Count || userList[i].scoreValue < UserScore.scoreValue)
                    {
                        // Inserts higher scores nearest-first at the front and stops at nine, so
                        // the nine scores just above the user are kept.
                        for (int j = i - 1; j >= 0; --j)
                        {
                            list.Insert(0, userList[j]);
                            if (list.Count >= 9)
                                break;
                        }
                    }
                    else
                        continue;

                    // Records the user's row so a row without user data can fall back to the
                    // signed-in user below.
                    user_entry_index = list.Count;
                    list.Add(UserScore);

                    for (int j = i; j < userList.Count; ++j)
                    {
                        list.Add(userList[j]);
                        if (list.Count >= numEntriesToDisplay)
                            break;
                    }
                    break;
                }
            }
        }

        // Grows the array with null slots only; the clones for those slots are created in the loop
        // below.
        if (list != null && list.Count >= 1 && ranking_entries_.Length < list.Count )
            Array.Resize(ref ranking_entries_, list.Count);

        bool HighlightedEntryFound = false;
        ranking_entries_[0].setHighlighted(false);
        var container = ranking_entries_[0].transform;
        for (int i = 0; i < list.Count; ++i )
        {
            if (i >= numEntriesToDisplay)
                break;
            if ( i != 0 )
            {
                if ( ranking_entries_[i] == null )
                    ranking_entries_[i] = Instantiate(ranking_entries_[0]) as RankingEntry;
                ranking_entries_[i].setHighlighted(false);
                Transform t = ranking_entries_[i].transform;
                t.parent = container.parent;
                // Rows go under row 0's parent at 44-unit steps below it, e.g. row 3 sits at row
                // 0's y minus 132.
                t.localPosition = new Vector3(container.localPosition.x, container.localPosition.y - 44*i, 0);
                t.localScale = Vector3.one;
            }
            ranking_entries_[i].gameObject.SetActive(true);
            ranking_entries_[i].OK_Score = list[i];
            OKUser user = list[i].user;
            // The inserted user score may carry no user; outside the editor that row then uses the
            // signed-in user so it still shows a name.
            if (user == null && !(UnityEngine.Application.isEditor) && i == user_entry_index && OKManager.GetCurrentUser() != null)
            {
                user = OKManager.GetCurrentUser();
            }

            if (user != null )
            {
                if (!string.IsNullOrEmpty(user.FBUserID))
                {
                    // With a Facebook id, the global tab shows the flag and other tabs show the
                    // profile picture, whose download starts in both cases. Without an id only the
                    // flag is shown.
                    ranking_entries_[i].SetTextureEnabled(!(ranking_state == RankingSubstate.Global));
                    ranking_entries_[i].SetFlagEnabled(ranking_state == RankingSubstate.Global);
                    ranking_entries_[i].StartCoroutine(UIUtil.setExternalImageToUITexture("http://graph.facebook.com/" + user.FBUserID + "/picture?width=160&height=160", ranking_entries_[i].texture_, false));
                }
                else
                {
                    ranking_entries_[i].SetTextureEnabled(false);
                    ranking_entries_[i].SetFlagEnabled(true);
                }
                ranking_entries_[i].setRank(i + 1);
                ranking_entries_[i].setUsername(user.UserNick, 99);
                ranking_entries_[i].setScoreValue(list[i].scoreValue / 1000);
                ranking_entries_[i].setFlagImage(list[i].metadata);

                // Matches on the OpenKit user id, so the signed-in user's row is highlighted on
                // any tab.
                if (OKManager.GetCurrentUser() != null && user.OKUserID == OKManager.GetCurrentUser().OKUserID)
                {
                    HighlightedEntryFound = true;
                    ranking_entries_[i].setHighlighted(true);
                }
            }
            else
            {
                StaticDbg.__LOG("no user for entry " + i);
                ranking_entries_[i].Reset();
            }

            // Runs once per row and HighlightedEntryFound stays true once set, so after the last
            // row bottom_entry_ holds the user's score only if no row matched.
            if (!HighlightedEntryFound && UserScore != null)
            {
                bottom_entry_.Init(UserScore, 99);
                bottom_entry_.SetFlagEnabled(ranking_state == RankingSubstate.Global);
                bottom_entry_.SetTextureEnabled(!(ranking_state == RankingSubstate.Global));
            }
            else
            {
                bottom_entry_.Reset();
            }
        }

        // An empty list skips the loop, so the template row and bottom entry are reset here
        // instead.
        if (list.Count <= 0)
        {
            ranking_entries_[0].Reset();
            bottom_entry_.Reset();
        }
        
        if (SceneManager.instance_)
        {
            SceneManager.instance_.beginUnloadUnusedAssets();
        }
    }

    void RequestDownloadUserImage(RankingEntry rankingEntry)
    {
        ComponentSingleton<Leaderboard>.Instance.LoadUserImageForRankingEntry(rankingEntry);
    }

    /// <summary>
    /// Each tab handler deselects the current tab's button by its enum index, selects the new one
    /// and leaves the rebuild to the next Update.
    /// </summary>
    private void moveToLocal()
    {
        buttons_[(int)RankingState].SetSelected(false);
        buttons_[(int)RankingSubstate.Country].SetSelected(true);
        RankingState = RankingSubstate.Country;
        RefreshFromContent();
    }
    private void moveToGlobal()
    {
        buttons_[(int)RankingState].SetSelected(false);
        buttons_[(int)RankingSubstate.Global].SetSelected(true);
        RankingState = RankingSubstate.Global;
        RefreshFromContent();
    }

    private void moveToFriends()
    {
        buttons_[(int)RankingState].SetSelected(false);
        buttons_[(int)RankingSubstate.Friends].SetSelected(true);
        RankingState = RankingSubstate.Friends;
        RefreshFromContent();
    }
}
