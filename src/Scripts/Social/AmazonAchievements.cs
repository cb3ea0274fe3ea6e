/*
 * Drives achievements through the Amazon GameCircle client. FetchAchievementData stores the
 * callback and sends an asynchronous request. The result arrives in RequestAchievementsSucceeded
 * or RequestAchievementsFailed, which report through that stored callback. Success copies each
 * returned status onto the local Achievement whose amazon_id_ matches, and unlocking reports
 * progress 100 for that id.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmazonAchievements : AchievementManager
{
	public  override void FetchAchievementData(PlatformCallback callback)
	{
		callback_ = callback;
        // Returns at once; callback_ is read later by the request event handlers, so a second
        // fetch made before the first answers replaces the callback that will be told.
        AGSAchievementsClient.RequestAchievements();
	}
	public override void UpdateAchievementStatus()
	{
	}
	public override void ShowAchievementUI()
	{
		AGSAchievementsClient.ShowAchievementsOverlay();
	}
	protected override void registerListeners()
	{
		AGSAchievementsClient.RequestAchievementsFailedEvent += RequestAchievementsFailed;
        AGSAchievementsClient.RequestAchievementsSucceededEvent += RequestAchievementsSucceeded;
        AGSAchievementsClient.UpdateAchievementSucceededEvent += updateAchievementSucceeded;
        AGSAchievementsClient.UpdateAchievementFailedEvent += updateAchievementFailed;

	}

	protected override void unregisterListeners()
	{
		AGSAchievementsClient.RequestAchievementsFailedEvent -= RequestAchievementsFailed;
        AGSAchievementsClient.RequestAchievementsSucceededEvent -= RequestAchievementsSucceeded;
        AGSAchievementsClient.UpdateAchievementSucceededEvent -= updateAchievementSucceeded;
        AGSAchievementsClient.UpdateAchievementFailedEvent -= updateAchievementFailed;
	}

	
	protected override void unlockAchievement(Achievement achievement,bool show_toast)
	{
        // Progress 100 marks the achievement complete; show_toast plays no part on this back end.
        AGSAchievementsClient.UpdateAchievementProgress(achievement.amazon_id_, 100);
	}

	


    /// <summary>
    /// Linear search comparing amazon_id_; returns the first match, or null when achievements_ is
    /// unset or nothing matches.
    /// </summary>
    protected Achievement GetAchievementByIdentifier(string identifier)
    {
        if (achievements_ == null)
        {
            StaticDbg.__LOG("no achievements found");
            return null;
        }

        for (int i = 0; i < achievements_.Length; ++i)
        {
            if (achievements_[i].amazon_id_ == identifier)
            {
                return achievements_[i];
            }
        }
        return null;
    }

    // event handlers

    void RequestAchievementsFailed(string error)
    {
        StaticDbg.__LOG("RequestAchievementsFailed " + error);

        if (callback_ != null)
        {
            callback_(false);
        }
    }

    void RequestAchievementsSucceeded(List<AGSAchievement> achievements)
    {
        StaticDbg.__LOG("RequestAchievementsSucceeded "+achievements.Count);
		// Flags are set before matching, and returned ids with no local entry are skipped without
		// logging.
		fetched_definition_ = true;
		fetched_status_ = true;


        for (int i = 0; i < achievements.Count; ++i)
        {
            Achievement val = GetAchievementByIdentifier(achievements[i].id);
            if (val != null)
            {
                val.SetStatus(achievements[i]);
            } 
        }
        if (callback_ != null)
        {
            callback_(true);
        }
      
     }

    void updateAchievementSucceeded(string achievementId)
    {
        StaticDbg.__LOG("updateAchievementSucceeded " + achievementId);
    }

    void updateAchievementFailed(string achievementId, string error)
    {
         StaticDbg.__LOG("updateAchievementFailed " + achievementId + " " + error);
    }

}
