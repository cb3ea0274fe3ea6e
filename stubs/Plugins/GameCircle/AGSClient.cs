// Stand-in for Amazon GameCircle's AGSClient (plug-in not available here): signs the local player in, raising its events on a later frame.
using System;
using UnityEngine;

public static class AGSClient
{
	public static event Action ServiceReadyEvent;
#pragma warning disable 67 // this stand-in's service is always reachable
	public static event Action<string> ServiceNotReadyEvent;
#pragma warning restore 67

	static bool ready_;

	// Signs the local player in (not ready until then, as in a new run of the game); ServiceReadyEvent comes on a later frame.
	public static void Init(bool enableLogging, bool supportsAchievements, bool supportsLeaderboards)
	{
		Debug.Log("AGSClient: Init (achievements " + supportsAchievements + ", leaderboards " + supportsLeaderboards + ")");
		ready_ = false;
		PluginCallbacks.Later(() =>
		{
			ready_ = true;
			ServiceReadyEvent?.Invoke();
		});
	}

	public static bool IsServiceReady() { return ready_; }
}
