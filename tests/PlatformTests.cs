/*
 * Checks the play-service layer and the device-quality system from boot on. seeded writes a file
 * into a fresh data folder as the service would have kept it, startOnGameCircle boots with the
 * store set to amazon, and toRiderSetup walks a first run into the rider setup. Sign-in,
 * achievement sync, awards, route unlocks and the rewards tab are read through the achievement
 * list and the menu. assertCurvesLevel recomputes the fill-rate bounds from the quality manager's
 * curves and checks the level chosen at boot against them. The rule tests call platform matching
 * directly, swap in the default configuration, and step frames to drive quality up and down.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 10: sign-in, achievement sync and award, route unlocks, rewards tab, device quality.
public class PlatformTests
{
	// a fresh data folder holding what the play service has kept from earlier runs
	static string seeded(string file, string text)
	{
		// Named like Game.Start's own default folder, but created and filled before boot, so the
		// services read the file as earlier state.
		string path = Path.Combine(Path.GetTempPath(), "quavitec-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		File.WriteAllText(Path.Combine(path, file), text);
		return path;
	}

	static AchievementDesc desc(AchievementIDs id) { return QuavitecMain.Instance.achivements_[(int)id]; }

	static string startOnGameCircle(string data_path)
	{
		// Set only around the one Start, and reset even if Start throws, so later starts fall back
		// to Play Games.
		Environment.SetEnvironmentVariable("QUAVITEC_STORE", "amazon");
		try { return Game.Start(data_path); }
		finally { Environment.SetEnvironmentVariable("QUAVITEC_STORE", null); }
	}

	static string text(string name) { return Game.Find<UILabel>(name).text; }

	// the level set at boot is the highest (up to the configuration's maximum) whose need the fill rate that the curves
	// estimate for the stand-in device (shader level, processor count, graphics memory) exceeds
	static int assertCurvesLevel()
	{
		RuntimeQualityManager q = RuntimeQualityManager.instance_;
		// The device's fill rate is the product of three curves, read at the shader level, the
		// processor count and the graphics memory size.
		float fill = q.shader_level_fillrate_.Evaluate(SystemInfo.graphicsShaderLevel) * q.cpu_count_fillrate_multi_.Evaluate(SystemInfo.processorCount) * q.vrma_fillrate_multi_.Evaluate(SystemInfo.graphicsMemorySize);
		// For example an 800×480 screen gives (384000 + 120000) × (30 / 1000000) = 15.12 at 30
		// fps, which is then scaled by the level's curve value.
		Func<int, float> need = level => (Screen.width * Screen.height + 120000) * (q.current_platform_config_.target_frame_rate_ / 1000000f) * q.quality_level_fillrate_multi_.Evaluate(level);
		int set = QualitySettings.GetQualityLevel();
		// The chosen level is either the lowest or one whose need the device exceeds.
		Assert.True(set == 0 || fill > need(set));
		// It is also either the maximum or the highest one, since the next level's need is not
		// exceeded.
		Assert.True(set == q.current_platform_config_.max_quality_setting_ || fill <= need(set + 1));
		return set;
	}

	// a first run: the nation is picked, then Play leads to the rider setup
	static void toRiderSetup()
	{
		Player.Execute("click NationConfirm");
		Player.Wait(1);
		Player.Execute("click Play");
		Player.Wait(1);
	}

	//---------------------------------------------------------------------
	// jobs
	[Fact]
	public void SignsInOnPlayGamesByDefaultAndOnGameCircleWhenTheStoreIsAmazon()
	{
		Game.Start();
		Platform platform = Platform.Instance;
		Assert.NotNull(platform.GetComponent<AndroidPlatform>());
		Assert.IsType<AndroidAchievements>(AchievementManager.Instance);
		Assert.True(platform.IsInitialized() && platform.IsAuthenticated());

		startOnGameCircle(null);
		platform = Platform.Instance;
		Assert.NotNull(platform.GetComponent<AmazonPlatform>());
		Assert.IsType<AmazonAchievements>(AchievementManager.Instance);
		Assert.NotNull(Player.Find("AmazonGameCircleManager(Clone)"));
		Assert.True(platform.IsInitialized() && platform.IsAuthenticated());
	}

	[Fact]
	public void SyncsTheAchievementsStatusFromThePlayServiceAfterSignIn()
	{
		Game.Start(seeded("playgames_achievements.txt", "google_Medal\n"));
		Assert.True(AchievementManager.Instance.FetchedAchievementStatus);
		Assert.True(desc(AchievementIDs.Medal).Completed);
		// A synced achievement takes the service's ID as its title.
		Assert.Equal("google_Medal", desc(AchievementIDs.Medal).Title);
		Assert.False(desc(AchievementIDs.Global1000).Completed);

		// GameCircle lines hold an ID, a tab and a percent: 100 counts as completed, and 40 is
		// kept as progress only.
		startOnGameCircle(seeded("gamecircle_achievements.txt", "amazon_AllFeatures\t100\namazon_MinBAir\t40\n"));
		Assert.True(desc(AchievementIDs.AllFeatures).Completed);
		Assert.False(desc(AchievementIDs.MinBAir).Completed);
		Assert.Equal(40f, desc(AchievementIDs.MinBAir).Progress);
	}

	[Fact]
	public void AwardCompletesOnceReportsToTheServiceAndQueuesTheMessage()
	{
		string data = Game.Start();
		QuavitecMain.Instance.Award(AchievementIDs.AllFeatures);
		// A second award of the same achievement must not report again, so the file keeps one
		// line.
		QuavitecMain.Instance.Award(AchievementIDs.AllFeatures);
		Player.Wait(0.1f);
		Assert.True(desc(AchievementIDs.AllFeatures).Completed);
		Assert.Equal(new[] { "google_AllFeatures" }, File.ReadAllLines(Path.Combine(data, "playgames_achievements.txt")));

		toRiderSetup();
		// The award also queues its message, shown on entering the rider setup.
		Assert.Equal("All Features", text("AchievementTop"));
		Player.Execute("click RewardOkButton");
		Assert.Null(Player.Find("AchievementMessage"));

		data = startOnGameCircle(null);
		QuavitecMain.Instance.Award(AchievementIDs.MinBAir);
		Player.Wait(0.1f);
		// GameCircle reports a completed award with 100 percent.
		Assert.Equal(new[] { "amazon_MinBAir\t100" }, File.ReadAllLines(Path.Combine(data, "gamecircle_achievements.txt")));
	}

	[Fact]
	public void EnteringTheRaceOpensTheRoutesOfCompletedAchievements()
	{
		Game.Start(seeded("playgames_achievements.txt", "google_JibAVariation\n"));
		FeatureDesc[] features = SkiRaceGameScene.Instance.features_;
		// Before the race the unlock from the synced achievement has not been applied.
		Assert.False(features[0].IsChoiceEnabled(1));

		toRiderSetup();
		Player.Execute("click Race");
		Player.Wait(1);
		// Entering the race applies the unlock to every feature, opening choices 1 and 2.
		Assert.All(features, f => Assert.Equal(new[] { false, true, true }, f.choice_enabled_transforms_));
		// The medium route's lock marker is gone, while the hard one stays.
		Assert.Null(Player.Find("RouteMediumLocked"));
		Assert.NotNull(Player.Find("RouteHardLocked"));
	}

	[Fact]
	public void RewardsTabMarksCompletedAchievementsAndShowsTheSelectedOne()
	{
		Game.Start(seeded("playgames_achievements.txt", "google_All9Execution\n"));
		toRiderSetup();
		// Closes the connect prompt so the rewards page can take clicks.
		Player.Execute("click MessageOk");
		Player.Wait(1);
		// Entry 5 is All9Execution, seeded as completed, so only it shows the achieved marker.
		Assert.True(Game.Find<AchievementEntry>("ach_5").sprite_achieved_.gameObject.activeSelf);
		Assert.False(Game.Find<AchievementEntry>("ach_6").sprite_achieved_.gameObject.activeSelf);

		Player.Execute("click ach_5");
		Assert.Equal("Clean Execution", text("RewardTitle"));
		Assert.Equal("Score 9 or more for execution in a run.", text("RewardText"));
		Assert.Same(desc(AchievementIDs.All9Execution).big_img_, Game.Find<UITexture>("RewardImage").mainTexture);
		// The detail view replaces the grid of entries until it is closed.
		Assert.Null(Player.Find("ach_0"));

		Player.Execute("click RewardClose");
		Assert.Null(Player.Find("RewardDetail"));
		Assert.NotNull(Player.Find("ach_0"));
	}

	[Fact]
	public void DeviceQualityFollowsTheMatchingConfigurationAndAdjustsTheLoadedScene()
	{
		Game.Start();
		Assert.Equal("Android", RuntimeQualityManager.instance_.current_platform_config_.name);
		// Shadow distance follows the chosen level at 10 units per level.
		Assert.Equal(10f * assertCurvesLevel(), QualitySettings.shadowDistance);
		Material[] materials = Resources.FindObjectsOfTypeAll(typeof(Material)).Cast<Material>().ToArray();
		Material snow = materials.Single(m => m.name == "Snow");
		Assert.Equal("Mobile/Unlit", snow.shader.name);
		// The snow material must carry only the linear fog keyword.
		Assert.Equal(new[] { "FOG_LINEAR" }, snow.shaderKeywords);
		Assert.Equal("Mobile/Diffuse", materials.Single(m => m.name == "SkierSuit").shader.name);
		Light sun = Game.Find<Light>("Sun");
		Assert.Equal(0.75f, sun.intensity);
		Assert.Equal(LightShadows.None, sun.shadows);
		Assert.False(Game.Find<Light>("Floodlight").enabled);
		// a later load's post-process leaves the lights it has already adjusted
		SceneManager.load_scene_postprocess_();
		Assert.Equal(0.75f, sun.intensity);
		Assert.NotNull(Player.Find("SceneryMIN_LEVEL_"));
		Assert.Null(Player.Find("SceneryMID_LEVEL_"));
		Assert.Null(Player.Find("SceneryMAX_LEVEL_"));
	}

	//---------------------------------------------------------------------
	// rules
	[Fact]
	public void PlatformPrototypesMatchByValueLowerAndBiggerOrEqual()
	{
		// Indexed by the parameter enum, so the array just needs to be long enough for every value
		// used.
		string[] system = new string[32];
		system[(int)SystemConfigrationParams.platform] = "Android";
		system[(int)SystemConfigrationParams.processorCount] = "4";
		system[(int)SystemConfigrationParams.deviceModel] = "iPad3,4";
		Func<SystemConfigrationParams, ComparisonType, string, bool> match = (item, comparison, value) =>
		{
			// One prototype per config, so each call checks a single comparison.
			PlatformConfig config = ScriptableObject.CreateInstance<PlatformConfig>();
			config.platform_prototypes_ = new[] { new PlatformPrototype { item_id_ = item, comparison_type_ = comparison, item_value_ = value } };
			return config.platformMatch(ref system);
		};
		Assert.True(match(SystemConfigrationParams.platform, ComparisonType.MATCH_VALUE, "Android"));
		Assert.False(match(SystemConfigrationParams.platform, ComparisonType.MATCH_VALUE, "IPhonePlayer"));
		// LOWER_VALUE holds when the device value is below the given one: 4 < 5 is true, 4 < 4 is
		// false.
		Assert.True(match(SystemConfigrationParams.processorCount, ComparisonType.LOWER_VALUE, "5"));
		Assert.False(match(SystemConfigrationParams.processorCount, ComparisonType.LOWER_VALUE, "4"));
		Assert.True(match(SystemConfigrationParams.processorCount, ComparisonType.BIGGER_EQUAL_VALUE, "4"));
		Assert.False(match(SystemConfigrationParams.processorCount, ComparisonType.BIGGER_EQUAL_VALUE, "5"));
		// A non-numeric device value does not satisfy a numeric comparison.
		Assert.False(match(SystemConfigrationParams.platform, ComparisonType.BIGGER_EQUAL_VALUE, "2"));
		// an iPad model compares as generation 4, whatever its number
		Assert.True(match(SystemConfigrationParams.deviceModel, ComparisonType.MATCH_VALUE, "iPad4,1"));
		// other models by the whole number before the comma
		system[(int)SystemConfigrationParams.deviceModel] = "iPhone10,3";
		// 10 before the comma compares as at least 9, and 10 never matches 0.
		Assert.True(match(SystemConfigrationParams.deviceModel, ComparisonType.BIGGER_EQUAL_VALUE, "iPhone9,1"));
		Assert.False(match(SystemConfigrationParams.deviceModel, ComparisonType.MATCH_VALUE, "iPhone0,1"));
	}

	[Fact]
	public void WithoutAMatchingConfigurationTheDefaultOneIsUsed()
	{
		Game.Start();
		// With the Android asset and the manager both destroyed, a new manager has no matching
		// configuration left.
		UnityEngine.Object.DestroyImmediate(Resources.Load("CompatibilityResources/Platforms/Android"));
		UnityEngine.Object.DestroyImmediate(RuntimeQualityManager.instance_.gameObject);
		new GameObject("RuntimeQualityManager").AddComponent<RuntimeQualityManager>();
		Player.Wait(0.1f);
		Assert.Equal("Default", RuntimeQualityManager.instance_.current_platform_config_.name);
		Assert.Equal(5, RuntimeQualityManager.instance_.current_platform_config_.max_quality_setting_);
		// The default configuration still picks its level by the same curve bounds.
		assertCurvesLevel();
	}

	[Fact]
	public void QualityStepsDownOnSlowFramesNotSoonerThanAllowedAndUpOnlyWhereAllowed()
	{
		Game.Start();
		int level = QualitySettings.GetQualityLevel();
		Assert.InRange(level, 1, 2);	// two or more cores, 256 MB: above the lowest, below the configuration's maximum (3)
		// Each step is a 0.1 s frame, a slow rate of 10 frames per second.
		for (int i = 0; i < 60; ++i) PlayerLoop.Step(0.1f);
		Assert.Equal(level, QualitySettings.GetQualityLevel());	// 9 s since the level was set at boot
		for (int i = 0; i < 40; ++i) PlayerLoop.Step(0.1f);
		// Four more seconds of slow frames, 13 s after boot, step the level down by one, and the
		// shadow distance follows.
		Assert.Equal(level - 1, QualitySettings.GetQualityLevel());
		Assert.Equal(10f * (level - 1), QualitySettings.shadowDistance);

		// Going up stays off while the configuration does not allow it.
		Player.Wait(15);
		Assert.Equal(level - 1, QualitySettings.GetQualityLevel());
		// Once allowed, the level climbs back by one within a second.
		RuntimeQualityManager.instance_.current_platform_config_.upquality_allowed_ = true;
		Player.Wait(1);
		Assert.Equal(level, QualitySettings.GetQualityLevel());
		Player.Wait(8);
		Assert.Equal(level, QualitySettings.GetQualityLevel());	// not sooner than allowed
		Player.Wait(60);
		Assert.Equal(3, QualitySettings.GetQualityLevel());	// not above the configuration's maximum
	}
}
