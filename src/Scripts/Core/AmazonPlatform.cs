/*
 * Connects the platform layer to the Amazon GameCircle client. InitPlayService loads and parents
 * the manager prefab, then starts AGSClient. The handlers attached in RegisterListeners receive
 * the service's ready or not-ready event, and either one marks start-up as finished and reports
 * the outcome through the callback shared with PlatformImpl. On success the achievements client is
 * also started and the achievement manager refetches its data.
 */
using UnityEngine;

public class AmazonPlatform : PlatformImpl
{

	public override void AuthenticateUser()
	{

	}

	public override bool IsAuthenticated()
	{
		return AGSClient.IsServiceReady();
	}

	public override void InitPlayService()
	{
		GameObject gameCircleManager = (GameObject)Instantiate(Resources.Load("Prefabs/AmazonGameCircleManager"));
		gameCircleManager.transform.parent = gameObject.transform;

		bool enableAGSLogging = false;
		// Achievement updates are requested from GameCircle only when the Platform singleton has
		// achievements enabled; logging and leaderboard updates stay off.
		bool requestAchievementUpdates = ComponentSingleton<Platform>.Instance.supports_achievements_;
		bool requestLeaderboardsUpdates = false;
		AGSClient.Init(enableAGSLogging, requestAchievementUpdates, requestLeaderboardsUpdates);
	}

	public override void InitAchievementManager()
	{
		StaticDbg.__LOG("initAchievementManager");
		var go = new GameObject("AchievementManager") { transform = { parent = gameObject.transform } };
		go.AddComponent<AmazonAchievements>();
	}

	public override void RegisterListeners()
	{
		StaticDbg.__LOG("RegisterListeners");
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
	}

	public override void UnregisterListeners()
	{
		StaticDbg.__LOG("UnregisterListeners");
		AGSClient.ServiceReadyEvent -= serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;
	}

	void serviceNotReadyHandler(string error)
	{
		StaticDbg.__LOG("Service is not ready: " + error);
		// Set even on failure, so IsInitialized reports that the start-up attempt has ended rather
		// than that it worked.
		initialized_= true;
		if (callback_ != null) callback_(false);
	}

	void serviceReadyHandler()
	{
		StaticDbg.__LOG("Service is ready");

		initialized_ = true;
		if (callback_ != null) callback_(true);
		// now we can talk to the service
		if (ComponentSingleton<Platform>.Instance.supports_achievements_)
		{
			AGSAchievementsClient.Initialize();

			if (ComponentSingleton<AchievementManager>.Instance != null)
			{
				ComponentSingleton<AchievementManager>.Instance.FetchAchievementData(null);
			} 
		}
	}
}
