// Shared by the plug-in stand-ins (OpenKit, Play Games, GameCircle): runs their answers and events on a later frame,
// from Update, never inside the calling method, as the real services answer.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
	static readonly List<KeyValuePair<int, Action>> pending_ = new List<KeyValuePair<int, Action>>();
	static PluginCallbacks instance_;

	internal static void Later(Action action)
	{
		if (instance_ == null)
		{
			instance_ = new GameObject("PluginCallbacks").AddComponent<PluginCallbacks>();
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
