// The scene table: scene 0 boots the platform, scene 1 holds the menu and the race, scene 2 the leaderboard test screen,
// as the game's scenes did.
using System;
using UnityEngine;

/// <summary>
/// Builds every scene's objects in code. Register must run before any scene loads, because the
/// builders are looked up by scene index.
/// </summary>
public static class Scenes
{
	// project assets (shaders, achievements): the game loads them from the start, scene 1 uses them
	static Shader specular_;
	static AchievementDesc[] achievements_;

	//---------------------------------------------------------------------
	public static void Register()
	{
		// The indices are the scene numbers. BuildBoot's GameLoader goes on to index 1 once the
		// platform is ready.
		Application.sceneBuilders[0] = BuildBoot;
		Application.sceneBuilders[1] = BuildMain;
		Application.sceneBuilders[2] = BuildLeaderboardTest;
	}

	//---------------------------------------------------------------------
	static PlatformPrototype prototype(SystemConfigrationParams item, ComparisonType comparison, string value)
	{
		return new PlatformPrototype { item_id_ = item, comparison_type_ = comparison, item_value_ = value };
	}

	// the device configurations: the default one (no prototypes), one for another device, one for Android with 2+ cores
	static void platformConfigs()
	{
		Resources.Register("CompatibilityResources/Platforms/Default", Build.Asset<PlatformConfig>("Default"));

		PlatformConfig ipad = Build.Asset<PlatformConfig>("iPad");
		ipad.platform_prototypes_ = new PlatformPrototype[] {
			prototype(SystemConfigrationParams.platform, ComparisonType.MATCH_VALUE, "IPhonePlayer"),
			prototype(SystemConfigrationParams.deviceModel, ComparisonType.MATCH_VALUE, "iPad3,4") };
		Resources.Register("CompatibilityResources/Platforms/iPad", ipad);

		PlatformConfig android = Build.Asset<PlatformConfig>("Android");
		android.platform_prototypes_ = new PlatformPrototype[] {
			prototype(SystemConfigrationParams.platform, ComparisonType.MATCH_VALUE, "Android"),
			prototype(SystemConfigrationParams.processorCount, ComparisonType.BIGGER_EQUAL_VALUE, "2") };
		// Android's quality is capped at 3. The four custom settings below cover indices 0 to 3.
		android.max_quality_setting_ = 3;
		android.MaxObjectLevel = AllowedLevel.MID_LEVEL_;
		android.custom_quality_ = new CustomQualitySetting[4];
		for (int i = 0; i < android.custom_quality_.Length; ++i)
		{
			android.custom_quality_[i] = Build.Asset<CustomQualitySetting>("AndroidQuality" + i);
			android.custom_quality_[i].enable_shadowDistance = true;
			// This gives shadow distances of 0, 10, 20 and 30 for settings 0 to 3.
			android.custom_quality_[i].shadowDistance = 10f * i;
		}
		android.material_swaplist_root_ = "Materials/Android";
		android.material_swaps_ = Build.Asset<MaterialSwapList>("AndroidMaterials");
		android.material_swaps_.material_swap_list_ = new MaterialSwap[] { new MaterialSwap { src_material_ = "SnowMobile", dst_material_ = "Snow" } };
		// Registered at material_swaplist_root_ + "/" + the swap's source name, so the swap list
		// can find it by path.
		Material snow_mobile = new Material(new Shader { name = "Mobile/Unlit" }) { name = "SnowMobile", shaderKeywords = new string[] { "FOG_LINEAR" } };
		Resources.Register("Materials/Android/SnowMobile", snow_mobile);
		android.shader_swaps_ = Build.Asset<ShaderSwapList>("AndroidShaders");
		// Captures the current specular_, which is why BuildBoot sets specular_ before calling
		// platformConfigs.
		android.shader_swaps_.shader_swaps_ = new shaderSwap[] { new shaderSwap { from_ = specular_, to_ = new Shader { name = "Mobile/Diffuse" } } };
		Resources.Register("CompatibilityResources/Platforms/Android", android);
	}

	//---------------------------------------------------------------------
	// scene 0: the quality manager picks the device configuration, GameLoader waits for the platform, then loads scene 1
	static void BuildBoot()
	{
		// a boot starts from fresh assets, as a new run of the game does
		foreach (string path in new string[] { "Achievements", "CompatibilityResources" })
		{
			foreach (UnityEngine.Object old in Resources.LoadAll(path))
			{
				UnityEngine.Object.DestroyImmediate(old);
			}
		}
		// Removes every Material, including Snow and SkierSuit from an earlier BuildMain, so a
		// second boot does not keep them alongside the new ones.
		foreach (UnityEngine.Object old in Resources.FindObjectsOfTypeAll(typeof(Material)))
		{
			UnityEngine.Object.DestroyImmediate(old);
		}

		// The same shader object is used by BuildMain's materials and as the Android shader swap
		// source, so both refer to one instance.
		specular_ = new Shader { name = "Bumped Specular" };
		platformConfigs();
		// One descriptor per AchievementIDs value. The cast of i assumes the enum values run 0 to
		// n-1 with no gaps.
		achievements_ = new AchievementDesc[Enum.GetValues(typeof(AchievementIDs)).Length];
		for (int i = 0; i < achievements_.Length; ++i)
		{
			string id = ((AchievementIDs)i).ToString();
			achievements_[i] = Build.Asset<AchievementDesc>(id);
			achievements_[i].lockey_Id_ = id;
			achievements_[i].google_id_ = "google_" + id;
			achievements_[i].amazon_id_ = "amazon_" + id;
			achievements_[i].pic_id_ = "achievement_" + id;
			achievements_[i].big_img_ = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Resources.Register("Achievements/" + id, achievements_[i]);
		}

		// a plain prefab, as AmazonPlatform instantiates it
		Resources.Register("Prefabs/AmazonGameCircleManager", new GameObject("AmazonGameCircleManager"));

		// before GameLoader: their Start runs before scene 1 is loaded, as scene 1 loads on a later frame in the game
		Build.Add<RuntimeQualityManager>("RuntimeQualityManager", null);
		LightingScenePostProcess lighting = Build.Add<LightingScenePostProcess>("LightingPostProcess", null);
		lighting.light_gain_ = -0.25f;
		lighting.force_no_shadows_ = true;
		lighting.max_number_of_lights_ = 1;

		Platform platform = Build.Add<Platform>("Platform", null);
		// True only when the variable equals "amazon" exactly. An unset variable gives null and so
		// false.
		platform.supports_gamecircle_ = Environment.GetEnvironmentVariable("QUAVITEC_STORE") == "amazon";
		// A child of Platform; Leaderboard.Awake takes this instance through Platform.Instance.
		platform.com_mgr_ = Build.Add<CommunityManager>("CommunityManager", platform.transform);

		Build.Add<GameLoader>("GameLoader", null);
	}

	//---------------------------------------------------------------------
	// scene 1: QuavitecMain switches between the menu scene and the race scene
	static void BuildMain()
	{
		// the effect clips, named as the scripts play them (blank placeholders), and the music
		GameObject sound = Build.Obj("Sound", null);
		// 12 names here plus 4 crowds times 3 sizes gives 24 clips in all.
		string clips = "start_race add_trick add_trick_base camera default_button medal reward momentum_cool momentum_yours percent perfect crowd_massive_oneshot";
		foreach (string crowd in new string[] { "clapping", "cheering", "wondering", "booing" })
		{
			clips += string.Format(" crowd_{0}_small crowd_{0}_med crowd_{0}_big", crowd);
		}
		// Split uses single spaces, so a name must contain no space, and a double space would add
		// an empty-named clip.
		sound.AddComponent<SoundTools>().clips_ = Array.ConvertAll(clips.Split(' '), name => new AudioClip { name = name, length = 1f });
		sound.AddComponent<AudioMixer>();
		JukeboxPlayer jukebox = sound.AddComponent<JukeboxPlayer>();
		jukebox.music_source_ = Build.Add<AudioSource>("Music", sound.transform);
		jukebox.music_source_.clip = new AudioClip { name = "music" };
		jukebox.music_source_.loop = true;
		sound.AddComponent<MomentumSoundController>();
		Build.Add<Leaderboard>("Leaderboard", null);
		Build.Add<EndSceneSetup>("EndScene", null);

		// the slope's look: lights, materials, and objects shown up to a device's allowed level
		GameObject slope = Build.Obj("Slope", null);
		Light sun = Build.Add<Light>("Sun", slope.transform);
		sun.type = LightType.Directional;
		sun.shadows = LightShadows.Soft;
		Build.Add<Light>("Floodlight", slope.transform).shadows = LightShadows.Hard;
		new Material(specular_) { name = "Snow" };
		new Material(specular_) { name = "SkierSuit" };
		// One scenery object per AllowedLevel value, each tagged with its level.
		AllowedLevel[] levels = (AllowedLevel[])Enum.GetValues(typeof(AllowedLevel));
		for (int i = 0; i < levels.Length; ++i)
		{
			Build.Add<CullPlatform>("Scenery" + levels[i], slope.transform).Level_ = levels[i];
		}

		UIRoot root = Build.Add<UIRoot>("UI Root", null);
		root.gameObject.layer = Build.gui_layer_;
		Camera ui_camera = Build.Add<Camera>("UICamera", root.transform);
		UICamera ui = ui_camera.gameObject.AddComponent<UICamera>();
		// Events reach the UI camera only from the GUI and message box layers, one bit per layer.
		ui.eventReceiverMask = (1 << Build.gui_layer_) | (1 << Build.message_box_layer_);

		QuavitecMain main = Build.Add<QuavitecMain>("QuavitecMain", ui_camera.transform);
		main.achivements_ = achievements_;
		ExclusiveChild scenes = main.gameObject.AddComponent<ExclusiveChild>();

		// The menu is the first active child. The race scene is created after it under the same
		// parent.
		scenes.switch_object_ = MenuScene.Create(main.transform).transform;
		SkiRaceGameScene race = RaceScene.Create(main.transform, ui);

		// routes: easy (choice 2) is open; a 9+ variation on the easy line (JibAVariation) opens the medium line (1)
		// on every feature, one on the medium line (JibBVariation) opens the hard line (0)
		foreach (FeatureDesc feature in race.features_)
		{
			// The array index is the choice number; only choice 2 starts enabled.
			feature.choice_enabled_transforms_ = new bool[] { false, false, true };
		}
		achievements_[(int)AchievementIDs.JibAVariation].unlocked_feature_ = race.features_;
		// These section numbers are the choice_enabled_transforms_ indices that processUnlock
		// sets.
		achievements_[(int)AchievementIDs.JibAVariation].unlocked_feature_section_ = 1;
		achievements_[(int)AchievementIDs.JibBVariation].unlocked_feature_ = race.features_;
		achievements_[(int)AchievementIDs.JibBVariation].unlocked_feature_section_ = 0;
	}

	//---------------------------------------------------------------------
	// scene 2: the leaderboard test screen, a scene of its own: its CommunityManager, six labels and a button per action
	static void BuildLeaderboardTest()
	{
		LeaderboardTest test = Build.Add<LeaderboardTest>("LeaderboardTest", null);
		// Its own CommunityManager, separate from the one under Platform.
		test.com_mgr_ = Build.Add<CommunityManager>("CommunityManager", test.transform);
		string[] outputs = { "LoginState", "GlobalScores", "FriendScores", "GlobalRank", "CountryScores", "CountryRank" };
		test.output_ = Array.ConvertAll(outputs, name => Build.Label(name, test.transform, string.Empty));
		string[][] actions = { new[] { "testLogin", "Log in" }, new[] { "testDownload", "Download" }, new[] { "testUpload", "Upload" },
			new[] { "testAchievement", "Achievement" }, new[] { "showOpenKitUI", "OpenKit" } };
		foreach (string[] action in actions)
		{
			// The first entry is passed twice: once as the button's name and again after the
			// target object.
			Build.Button(action[0], test.transform, test.gameObject, action[0], action[1]);
		}
	}
}
