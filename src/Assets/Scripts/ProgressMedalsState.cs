/*
 * Shows the top three global leaderboard scores in three medal entries. Enabling the screen and
 * each successful download only set update_gui_. Update then rebuilds all three entries on the
 * next frame, giving slots without a score a null score and no flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenKit;

public class ProgressMedalsState : CustomMonoBehaviour
{
    private bool update_gui_ = false;
    public List<RankingEntry> ranking_entries_; 

    private List<OKScore> DownloadedScoresGlobal
    {
        get { return ComponentSingleton<Leaderboard>.Instance.GlobalScores; }
    }

    public void Awake()
    {
        ComponentSingleton<Leaderboard>.Instance.OnDownloadedGlobalScores += new Leaderboard.downloadCompletedDelegate(OnDownloadedGlobalScores);

        // Update indexes entries 0 to 2 without a bounds check, so exactly three entries must be
        // assigned.
        if (ranking_entries_ == null || ranking_entries_.Count != 3)
        {
            UnityEngine.Debug.LogWarning("Make sure that there are exactly 3 medals entries defined and registered.");
        }
    }

    public void OnEnable()
    {
        RefreshFromContent();
    }

    private void Update()
    {
        if (update_gui_)
        {
            update_gui_ = false;
            
            // Runs three times, so downloads with fewer than three scores leave the remaining
            // medals empty.
            for (int i = 0; i < 3; ++i)
            {
                if (i < DownloadedScoresGlobal.Count)
                {
                    ranking_entries_[i].Init(DownloadedScoresGlobal[i], 10);
                    ranking_entries_[i].SetFlagEnabled(true);
                }
                else
                {
                    ranking_entries_[i].Init(null, 10);
                    ranking_entries_[i].SetFlagEnabled(false);
                }
            }
        }
    }

    void OnDownloadedGlobalScores(bool success)
    {
        StaticDbg.__LOG("ProgressMedalState.OnDownloadedGlobalScores(" + success + ")");

        if (success)
        {
            RefreshFromContent();
        }
    }

    /// <summary>
    /// Deferring to Update merges several refresh requests in one frame into a single rebuild.
    /// </summary>
    void RefreshFromContent()
    {
        update_gui_ = true;
    }
}
