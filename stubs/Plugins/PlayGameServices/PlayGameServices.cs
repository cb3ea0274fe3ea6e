// Stand-in for Google Play Games' PlayGameServices (plug-in not available here).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class PlayGameServices
{
	static bool signed_in_;

	// Unlocked achievement ids, one a line.
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playgames_achievements.txt"); } }

	static List<string> Unlocked() { return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(l => l.Length > 0).ToList() : new List<string>(); }

	// Starts signed out, as a new run of the game does; nothing is licensed here: the licence check made at start always fails.
	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		Debug.Log("PlayGameServices: init " + clientId);
		signed_in_ = false;
		PluginCallbacks.Later(GPGManager.RaiseLicenseCheckFailed);
	}

	// Signs the local player in; the success event comes on a later frame.
	public static void authenticate()
	{
		PluginCallbacks.Later(() =>
		{
			signed_in_ = true;
			GPGManager.RaiseAuthenticationSucceeded("LocalPlayer");
		});
	}

	public static bool isSignedIn() { return signed_in_; }

	// Keeps the unlock; the succeeded (or, when not signed in, failed) event comes on a later frame.
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		PluginCallbacks.Later(() =>
		{
			if (!signed_in_)
			{
				GPGManager.RaiseUnlockAchievementFailed(achievementId, "not signed in");
				return;
			}
			List<string> unlocked = Unlocked();
			bool newly = !unlocked.Contains(achievementId);
			if (newly)
			{
				unlocked.Add(achievementId);
				File.WriteAllLines(FilePath, unlocked);
			}
			Debug.Log("PlayGameServices: achievement unlocked " + achievementId);
			GPGManager.RaiseUnlockAchievementSucceeded(achievementId, newly);
		});
	}

	// The achievements the service knows (those unlocked); empty while nobody is signed in.
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		if (!signed_in_)
		{
			return new List<GPGAchievementMetadata>();
		}
		return Unlocked().Select(id => new GPGAchievementMetadata { achievementId = id, name = id, state = 0, progress = 100.0 }).ToList();
	}

	public static void showAchievements() { Debug.Log("PlayGameServices: showAchievements (no native UI here)"); }
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public string name;
	public int state; // 0 unlocked, 1 revealed, 2 hidden
	public double progress;
}
