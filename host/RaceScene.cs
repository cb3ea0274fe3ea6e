// The race scene: the skier, the track of six features, the race states and their HUD.
using UnityEngine;

public static class RaceScene
{
	//---------------------------------------------------------------------
	static SkiAnimationDesc param<T>(string name) where T : SkiAnimationDesc
	{
		T desc = Build.Asset<T>(name);
		desc.param_name_ = name;
		return desc;
	}

	//---------------------------------------------------------------------
	static SkiController buildSkier()
	{
		GameObject skier = Build.Obj("Skier", null);
		SkiController controller = skier.AddComponent<SkiController>();
		skier.AddComponent<TransformTracker>();
		skier.AddComponent<SkiEffects>();
		skier.AddComponent<SkiRecorder>();
		BasicFollowCam follow_cam = skier.AddComponent<BasicFollowCam>();
		Camera cam = Build.Add<Camera>("SkierCamera", null);
		cam.gameObject.tag = "MainCamera";
		follow_cam.target_cam_ = cam;

		GameObject model = Build.Obj("SkierModel", skier.transform);
		model.AddComponent<Animator>();
		model.AddComponent<SimpleAnimationController>();
		controller.override_transform_ = model.transform;

		controller.default_trick_id_ = (SkiTrickDesc)param<SkiTrickDesc>("skier_idle");
		controller.trick_dir_param_ = param<SkiAnimationDesc>("trick_dir");
		controller.switch_param_ = param<SkiAnimationDesc>("switch");
		controller.speed_param_ = param<SkiAnimationDesc>("speed");
		return controller;
	}

	//---------------------------------------------------------------------
	public static SkiRaceGameScene Create(Transform parent, UICamera ui)
	{
		SkiRaceGameScene race = Build.Add<SkiRaceGameScene>("RaceScene", parent);
		ExclusiveChild states = race.gameObject.AddComponent<ExclusiveChild>();
		race.gameObject.AddComponent<IgnoreTimeScale>();
		race.ski_controller_ = buildSkier();

		states.switch_object_ = Build.Add<SkiIntroState>("Intro", race.transform).transform;
		Build.Add<SkiPlayingState>("Playing", race.transform);
		Build.Add<SkiResultState>("Results", race.transform);
		Build.Add<SkiReplayState>("Replay", race.transform);
		Build.Add<PausedState>("Paused", race.transform).ui_cam_ = ui;
		Build.Add<RaceEnd>("RaceEnd", race.transform);
		for (int i = 0; i < race.transform.childCount; ++i)
		{
			race.transform.GetChild(i).gameObject.SetActive(false);
		}
		return race;
	}
}
