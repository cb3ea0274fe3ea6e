/*
 * Fallback platform that only creates a plain AchievementManager; every other PlatformImpl member
 * keeps its base behaviour.
 */
using UnityEngine;

public class DefaultPlatform : PlatformImpl
{

	public override void InitAchievementManager()
	{
		
		StaticDbg.__LOG("initAchievementManager");
		var go = new GameObject("AchievementManager") { transform = { parent = gameObject.transform } };
		go.AddComponent<AchievementManager>();
		
	}


}
