// Stand-in for Google Play Games' GPGManager (plug-in not available here): its events, raised on a later frame.
using System;
using UnityEngine;

#pragma warning disable 67 // events the game listens to that this stand-in never has cause to raise
public class GPGManager : MonoBehaviour
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action licenseCheckFailedEvent;
	public static event Action<string> profileImageLoadedAtPathEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string> reloadDataForKeyFailedEvent;
	public static event Action<string> reloadDataForKeySucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> revealAchievementFailedEvent;
	public static event Action<string> revealAchievementSucceededEvent;
#pragma warning restore 67

	internal static void RaiseAuthenticationSucceeded(string player) { authenticationSucceededEvent?.Invoke(player); }
	internal static void RaiseLicenseCheckFailed() { licenseCheckFailedEvent?.Invoke(); }
	internal static void RaiseUnlockAchievementFailed(string id, string error) { unlockAchievementFailedEvent?.Invoke(id, error); }
	internal static void RaiseUnlockAchievementSucceeded(string id, bool newly) { unlockAchievementSucceededEvent?.Invoke(id, newly); }
}
