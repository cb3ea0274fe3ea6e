// Stand-in for Amazon GameCircle's AGSClient (plug-in not available here), with the queue that raises its events on a later frame.
using System;
using System.Collections.Generic;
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
		AGSDispatcher.Later(() =>
		{
			ready_ = true;
			ServiceReadyEvent?.Invoke();
		});
	}

	public static bool IsServiceReady() { return ready_; }
}

// Runs GameCircle's answers from Update on a later frame, never inside the calling method.
internal class AGSDispatcher : MonoBehaviour
{
	static readonly List<KeyValuePair<int, Action>> pending_ = new List<KeyValuePair<int, Action>>();
	static AGSDispatcher instance_;

	internal static void Later(Action action)
	{
		if (instance_ == null)
		{
			instance_ = new GameObject("GameCircleDispatcher").AddComponent<AGSDispatcher>();
		}
		pending_.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	void Update()
	{
		int frame = Time.frameCount;
		List<KeyValuePair<int, Action>> due = pending_.FindAll(p => p.Key < frame);
		pending_.RemoveAll(p => p.Key < frame);
		foreach (KeyValuePair<int, Action> p in due)
		{
			try
			{
				p.Value();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
