// Stand-in for Amazon GameCircle's AGSAchievementsClient and AGSAchievement (plug-in not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class AGSAchievement
{
	public string id;
	public string title;
	public bool isHidden;
	public bool isUnlocked;
	public float progress;
}

public static class AGSAchievementsClient
{
	public static event Action<string> RequestAchievementsFailedEvent;
	public static event Action<List<AGSAchievement>> RequestAchievementsSucceededEvent;
	public static event Action<string> UpdateAchievementSucceededEvent;
	public static event Action<string, string> UpdateAchievementFailedEvent;

	// Reported progress per achievement, "id<TAB>percent" a line; 100 = unlocked.
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "gamecircle_achievements.txt"); } }

	static Dictionary<string, float> Read()
	{
		if (!File.Exists(FilePath))
		{
			return new Dictionary<string, float>();
		}
		// In this stub, progress is kept in a local text file, unlike GameCircle, which keeps it
		// on the service.
		return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(l => l.Length == 2)
			.ToDictionary(l => l[0], l => float.Parse(l[1], CultureInfo.InvariantCulture));
	}

	public static void Initialize() { Debug.Log("AGSAchievementsClient: Initialize"); }

	// Keeps the highest progress reported; the succeeded (or, before the service is ready, failed) event comes on a later frame.
	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		PluginCallbacks.Later(() =>
		{
			if (!AGSClient.IsServiceReady())
			{
				UpdateAchievementFailedEvent?.Invoke(achievementId, "service not ready");
				return;
			}
			Dictionary<string, float> known = Read();
			float old;
			known[achievementId] = Math.Min(100f, Math.Max(progress, known.TryGetValue(achievementId, out old) ? old : 0f));
			File.WriteAllLines(FilePath, known.Select(k => k.Key + "\t" + k.Value.ToString(CultureInfo.InvariantCulture)));
			Debug.Log("AGSAchievementsClient: achievement " + achievementId + " at " + known[achievementId] + "%");
			UpdateAchievementSucceededEvent?.Invoke(achievementId);
		});
	}

	// Answers the achievements reported so far, on a later frame.
	public static void RequestAchievements()
	{
		PluginCallbacks.Later(() =>
		{
			if (!AGSClient.IsServiceReady())
			{
				RequestAchievementsFailedEvent?.Invoke("service not ready");
				return;
			}
			RequestAchievementsSucceededEvent?.Invoke(Read().Select(k => new AGSAchievement { id = k.Key, title = k.Key, isUnlocked = k.Value >= 100f, progress = k.Value }).ToList());
		});
	}

	/// <summary>
	/// This stub only logs, unlike GameCircle, which opens its achievements overlay.
	/// </summary>
	public static void ShowAchievementsOverlay() { Debug.Log("AGSAchievementsClient: ShowAchievementsOverlay (no native UI here)"); }
}
