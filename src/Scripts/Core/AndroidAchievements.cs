/*
 * Keeps achievement state in step with Google Play Game Services. FetchAchievementData pulls all
 * achievement metadata synchronously, matches each entry to a local Achievement by its Google id
 * and copies the status over, then reports success or failure through the stored callback. Unlocks
 * go straight to PlayGameServices. The event handlers attached in registerListeners only log the
 * results of unlock, increment and reveal calls.
 */
using UnityEngine;

public class AndroidAchievements : AchievementManager
{
	public AndroidAchievements():base(){}

	public  override void FetchAchievementData(PlatformCallback callback)
	{
		// Stored in the shared field so every exit path below reports through the same callback;
		// null means the caller wants no report, as with UpdateAchievementStatus.
		callback_ = callback;

		StaticDbg.__LOG ("updateAchievements");
		System.Collections.Generic.List<GPGAchievementMetadata> achievementMetadata = PlayGameServices.getAllAchievementMetadata();
		// A null or empty list counts as a failed fetch: the fetched flags stay as they were and
		// the callback gets false.
		if(achievementMetadata == null || achievementMetadata.Count <= 0){
			if(achievementMetadata == null){
				StaticDbg.__LOG ("achievementMetadata == null");
			}
			else{
				StaticDbg.__LOG ("achievementMetadata "+achievementMetadata.Count);
			}
			if (callback_ != null)
			{
				callback_(false);
			}
			
			return;
		}

		// Both flags are set before the loop, so they mark the fetch as done even if some entries
		// match no local achievement.
		fetched_definition_ = true;
		fetched_status_ = true;
		
		StaticDbg.__LOG ("achievementMetadata2 "+achievementMetadata.Count);
		for(int i = 0; i < achievementMetadata.Count; i++){
			Achievement val = GetAchievementByIdentifier (achievementMetadata[i].achievementId);
			if (val != null)
			{
				// Ids missing from the local list are only logged; local achievements the service
				// didn't return keep their old status.
				val.SetStatus(achievementMetadata[i]);
			} 
			else
			{
				StaticDbg.__LOG ("not found "+achievementMetadata[i].achievementId);
			}
		}
		if (callback_ != null)
		{
			callback_(true);
		}
	}
	
	public override void UpdateAchievementStatus()
	{
		// Refreshes by refetching everything without a callback.
		FetchAchievementData(null);
	}
	
	public override void ShowAchievementUI()
	{
		PlayGameServices.showAchievements();

	}
	protected override void registerListeners()
	{
		GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
		GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
		GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
		GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
		GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
	}

	protected override void unregisterListeners()
	{
		GPGManager.unlockAchievementFailedEvent -= unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent -= unlockAchievementSucceededEvent;
		GPGManager.incrementAchievementFailedEvent -= incrementAchievementFailedEvent;
		GPGManager.incrementAchievementSucceededEvent -= incrementAchievementSucceededEvent;
		GPGManager.revealAchievementFailedEvent -= revealAchievementFailedEvent;
		GPGManager.revealAchievementSucceededEvent -= revealAchievementSucceededEvent;
	}

	
	protected override void unlockAchievement(Achievement achievement,bool show_toast)
	{
		PlayGameServices.unlockAchievement(achievement.google_id_,show_toast);

	}

	/// <summary>
	/// Linear search over achievements_ comparing google_id_; returns the first match, or null when
	/// the array is unset or no entry matches.
	/// </summary>
	protected override Achievement GetAchievementByIdentifier(string identifier)
	{
		if (achievements_ == null)
		{
			StaticDbg.__LOG ("no achievements found");
			return null;
		}
		for (int i = 0; i < achievements_.Length; ++i)
		{
			if (achievements_[i].google_id_ == identifier)
			{
				return achievements_[i];
			}
		}
		return null;
	}


	void unlockAchievementFailedEvent(string achievementId, string error)
	{
		StaticDbg.__LOG("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}
	
	void unlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		StaticDbg.__LOG("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}
	
	void incrementAchievementFailedEvent(string achievementId, string error)
	{
		StaticDbg.__LOG("incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}
	
	void incrementAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		StaticDbg.__LOG("incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}
	
	void revealAchievementFailedEvent(string achievementId, string error)
	{
		StaticDbg.__LOG("revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}
	
	void revealAchievementSucceededEvent(string achievementId)
	{
		StaticDbg.__LOG("revealAchievementSucceededEvent: " + achievementId);
	}}
