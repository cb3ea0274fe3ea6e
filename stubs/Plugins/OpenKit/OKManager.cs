// Stand-in for OpenKit's OKManager, OKFacebookUtilities, OKAchievementScore, OKSettings and OKBaseInitializer (plug-in not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OpenKit
{
	public static class OKManager
	{
		public static void Configure(string appKey, string secretKey, string endpoint)
		{
			Debug.Log("OpenKit: configured for " + endpoint + " (in-process store, nothing is sent)");
		}

		public static void SetAchievementsEnabled(bool enabled) { }

		public static void SetGoogleLoginEnabled(bool enabled) { }

		// Signs the current user in (remembered in the store) and calls the dismiss callback on a later frame.
		public static void ShowLoginToOpenKitWithDismissCallback(Action dismissCallback)
		{
			PluginCallbacks.Later(() =>
			{
				OKStore.SignIn();
				if (dismissCallback != null)
				{
					dismissCallback();
				}
			});
		}

		public static bool IsFBSessionOpen() { return OKStore.CurrentUser() != null; }

		public static OKUser GetCurrentUser() { return OKStore.CurrentUser(); }

		public static void ShowLeaderboards() { Debug.Log("OpenKit: ShowLeaderboards (no native UI here)"); }

		public static void SubmitAchievementScore(OKAchievementScore score)
		{
			score.submitAchievementScore(null);
		}
	}

	public static class OKFacebookUtilities
	{
		// Friends are every other user in the store.
		public static void GetFacebookFriendsList(Action<List<string>, OKException> callback)
		{
			PluginCallbacks.Later(() =>
			{
				if (OKStore.CurrentUser() == null)
				{
					callback(null, new OKException("No OpenKit user is signed in"));
					return;
				}
				callback(OKStore.OtherUserIds(), null);
			});
		}
	}

	public class OKAchievementScore
	{
		int progress_;
		int achievement_id_;

		public OKAchievementScore(int progress, int achievementId)
		{
			progress_ = progress;
			achievement_id_ = achievementId;
		}

		public void submitAchievementScore(Action<bool, string> callback)
		{
			PluginCallbacks.Later(() =>
			{
				bool signed_in = OKStore.CurrentUser() != null;
				Debug.Log("OpenKit: achievement " + achievement_id_ + " progress " + progress_ + (signed_in ? " submitted" : " not submitted: no user"));
				if (callback != null)
				{
					callback(signed_in, signed_in ? null : "No OpenKit user is signed in");
				}
			});
		}
	}

	public static class OKSettings
	{
		public static string AppKey = "";
		public static string AppSecretKey = "";

		public static void Load()
		{
			AppKey = "local-app-key";
			AppSecretKey = "local-secret-key";
		}
	}

	public class OKBaseInitializer : MonoBehaviour
	{
		public virtual void Awake() { }
	}
}
