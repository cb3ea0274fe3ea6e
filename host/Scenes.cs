// The scene table: scene 0 boots the platform, scene 1 holds the menu and the race, as the game's scenes did.
using UnityEngine;

public static class Scenes
{
	//---------------------------------------------------------------------
	public static void Register()
	{
		Application.sceneBuilders[0] = BuildBoot;
		Application.sceneBuilders[1] = BuildMain;
	}

	//---------------------------------------------------------------------
	// scene 0: GameLoader waits for the platform, then loads scene 1
	static void BuildBoot()
	{
		PlatformConfig default_config = Build.Asset<PlatformConfig>("Default");
		Resources.Register("CompatibilityResources/Platforms/Default", default_config);

		Build.Add<GameLoader>("GameLoader", null);

		Platform platform = Build.Add<Platform>("Platform", null);
		platform.com_mgr_ = Build.Add<CommunityManager>("CommunityManager", platform.transform);

		Build.Add<RuntimeQualityManager>("RuntimeQualityManager", null);
	}

	//---------------------------------------------------------------------
	// scene 1: QuavitecMain switches between the menu scene and the race scene
	static void BuildMain()
	{
		AchievementDesc[] achievements = new AchievementDesc[System.Enum.GetValues(typeof(AchievementIDs)).Length];
		for (int i = 0; i < achievements.Length; ++i)
		{
			string id = ((AchievementIDs)i).ToString();
			achievements[i] = Build.Asset<AchievementDesc>(id);
			achievements[i].lockey_Id_ = id;
			achievements[i].google_id_ = "google_" + id;
			achievements[i].amazon_id_ = "amazon_" + id;
			achievements[i].pic_id_ = "achievement_" + id;
			achievements[i].big_img_ = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Resources.Register("Achievements/" + id, achievements[i]);
		}

		GameObject sound = Build.Obj("Sound", null);
		sound.AddComponent<SoundTools>();
		sound.AddComponent<AudioMixer>();
		sound.AddComponent<JukeboxPlayer>();
		sound.AddComponent<MomentumSoundController>();
		Build.Add<Leaderboard>("Leaderboard", null);
		Build.Add<EndSceneSetup>("EndScene", null);

		UIRoot root = Build.Add<UIRoot>("UI Root", null);
		root.gameObject.layer = Build.gui_layer_;
		Camera ui_camera = Build.Add<Camera>("UICamera", root.transform);
		UICamera ui = ui_camera.gameObject.AddComponent<UICamera>();
		ui.eventReceiverMask = (1 << Build.gui_layer_) | (1 << Build.message_box_layer_);

		QuavitecMain main = Build.Add<QuavitecMain>("QuavitecMain", ui_camera.transform);
		main.achivements_ = achievements;
		ExclusiveChild scenes = main.gameObject.AddComponent<ExclusiveChild>();

		scenes.switch_object_ = MenuScene.Create(main.transform, ui_camera.transform).transform;
		RaceScene.Create(main.transform, ui);
	}
}
