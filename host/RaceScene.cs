// The race scene: the skier, the track of six features, the race states and their HUD.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the whole race scene in code. Create makes the skier, the trick pools, the six features
/// and the spline track, then the intro, playing, results, replay and paused states under one
/// SkiRaceGameScene. buildSkier fills the static animator descriptors, and buildTrack and buildLane
/// read them, so the skier has to be built before the track, as Create does.
/// </summary>
public static class RaceScene
{
	/// <summary>
	/// Section names in index order: 0 hard, 1 medium, 2 easy. They name the trick list assets
	/// (such as "Hard0") and the lane splines. Their count of three sets how many lists a feature
	/// gets at each momentum level.
	/// </summary>
	static readonly string[] lanes_ = { "Hard", "Medium", "Easy" };
	// trick pools, easiest first: the lists of a section and momentum are slices of them
	static readonly string[] jib_names_ = { "50-50", "Boardslide", "Lipslide", "270 On", "Switch Boardslide", "450 On", "Switch 270 On" };
	/// <summary>
	/// Each pool holds seven names, exactly what lists needs: the hard section at level 2 copies
	/// indices 2 to 6.
	/// </summary>
	static readonly string[] rail_names_ = { "Nose Press", "Tail Press", "Butter", "Swap", "Pretzel 270 Out", "Switch Tail Press", "Blind 450 Out" };
	static readonly string[] jump_names_ = { "Straight Air", "Mute Grab", "360 Safety", "Misty 540", "Rodeo 540", "Cork 720", "Double Cork 1080" };
	/// <summary>
	/// Distance in z between neighbouring spline points, and the gap end() adds after a spline's
	/// last point; at() turns it into a drop of 0.75 per step.
	/// </summary>
	const float step_ = 2.5f;

	// the animator parameters that mark jumps, rails and landings (SkiEffects' idents)
	static SkiAnimationDesc jump_pre_on_, jump_land_, rail_pre_on_, rail_on_, rail_land_, rail_off_;

	//---------------------------------------------------------------------
	static T param<T>(string name) where T : SkiAnimationDesc
	{
		// The asset name is also written into param_name_, so one string names both the asset and
		// its animator parameter.
		T desc = Build.Asset<T>(name);
		desc.param_name_ = name;
		return desc;
	}

	/// <summary>
	/// Builds one descriptor per name, in pool order. Names that begin with "Switch" are flagged
	/// switched_: indices 4 and 6 in the jib pool, index 5 in the rail pool. buildLane later reads
	/// is_two_part_ from a pool's first trick to choose between a rail lane and a kicker lane.
	/// </summary>
	static SkiTrickDesc[] tricks(string[] names, bool two_part)
	{
		SkiTrickDesc[] pool = new SkiTrickDesc[names.Length];
		for (int i = 0; i < names.Length; ++i)
		{
			pool[i] = param<SkiTrickDesc>(names[i]);
			pool[i].is_two_part_ = two_part;
			pool[i].switched_ = names[i].StartsWith("Switch");
		}
		return pool;
	}

	// the tricks of a section (0 hard .. 2 easy) at a momentum level: 3 to 5 of the pool, harder ones for harder sections
	static SkiTrickList[] lists(SkiTrickDesc[] pool, int level, bool reversed)
	{
		// One list per section. With reversed set, the result runs easy, medium, hard, which is
		// how kickers count their sections.
		SkiTrickList[] result = new SkiTrickList[lanes_.Length];
		for (int s = 0; s < result.Length; ++s)
		{
			int section = reversed ? result.Length - 1 - s : s;
			SkiTrickList list = Build.Asset<SkiTrickList>(lanes_[section] + level);
			// A length of 3 + level and a start of 2 - section cut a window from the pool. At
			// level 1, Easy takes indices 0-3, Medium 1-4 and Hard 2-5. Level has to stay within
			// 0..2 for a seven-name pool: Hard at level 2 already ends at index 6, and a longer
			// copy makes Array.Copy throw.
			list.trick_list_ = new SkiTrickDesc[3 + level];
			System.Array.Copy(pool, 2 - section, list.trick_list_, 0, list.trick_list_.Length);
			result[s] = list;
		}
		return result;
	}

	//---------------------------------------------------------------------
	// features 1-3 are rails (two-part: approach, then balance), 4-6 kickers; 4-6 count their sections from the easy side
	static FeatureDesc[] buildFeatures(SkiTrickDesc[] jib, SkiTrickDesc[] rail, SkiTrickDesc[] jump)
	{
		// Ids run 1 to 6 and asset names Feature1 to Feature6. Every feature gets lists at the
		// three momentum levels 0, 1 and 2 for its path, and rail features get them for the
		// balance part as well.
		FeatureDesc[] features = new FeatureDesc[6];
		for (int f = 0; f < features.Length; ++f)
		{
			FeatureDesc feature = Build.Asset<FeatureDesc>("Feature" + (f + 1));
			feature.feature_id_ = f + 1;
			// One flag per section, matching the three lists each level holds.
			feature.choice_enabled_transforms_ = new bool[] { true, true, true };
			feature.use_sectioned_momentum_ = true;
			bool is_rail = f < 3;
			// Rails use the two-part jib pool for the approach in hard-first order. Kickers use
			// the jump pool reversed, so result[0] is their easy section.
			feature.path_trick_lists_ = lists(is_rail ? jib : jump, 0, !is_rail);
			feature.med_path_trick_lists_ = lists(is_rail ? jib : jump, 1, !is_rail);
			feature.high_path_trick_lists_ = lists(is_rail ? jib : jump, 2, !is_rail);
			if (is_rail)
			{
				// The balance lists come from the rail pool, always in hard-first order. That pool
				// is not two-part, but only the approach pool decides what kind of lane is built.
				feature.rail_trick_lists_ = lists(rail, 0, false);
				feature.med_rail_trick_lists_ = lists(rail, 1, false);
				feature.high_rail_trick_lists_ = lists(rail, 2, false);
				// The three rail curves ease from 0.7, 0.55 and 0.4 at time 0 up to 1 at time 1;
				// kickers get no curves here.
				feature.slowmo_curve_ = AnimationCurve.EaseInOut(0, 0.7f, 1, 1);
				feature.slowmo_curve_m = AnimationCurve.EaseInOut(0, 0.55f, 1, 1);
				feature.slowmo_curve_e = AnimationCurve.EaseInOut(0, 0.4f, 1, 1);
			}
			features[f] = feature;
		}
		return features;
	}

	//---------------------------------------------------------------------
	static SkiController buildSkier(Transform prefabs)
	{
		// The skier and its camera are top-level objects (null parent). The SimpleSplineFollower
		// is read with GetComponent after SkiController is added; it is not added here.
		GameObject skier = Build.Obj("Skier", null);
		SkiController controller = skier.AddComponent<SkiController>();
		skier.GetComponent<SimpleSplineFollower>().randomize_branches_ = false;
		skier.AddComponent<TransformTracker>();
		SkiEffects effects = skier.AddComponent<SkiEffects>();
		skier.AddComponent<SkiRecorder>();
		BasicFollowCam follow_cam = skier.AddComponent<BasicFollowCam>();
		Camera cam = Build.Add<Camera>("SkierCamera", null);
		// Tagged MainCamera, the tag Unity's Camera.main looks up.
		cam.gameObject.tag = "MainCamera";
		follow_cam.target_cam_ = cam;

		GameObject model = Build.Obj("SkierModel", skier.transform);
		model.AddComponent<Animator>();
		model.AddComponent<SimpleAnimationController>();
		// The model child, not the skier root, is the controller's override transform. The skis
		// object sits under the model, and both particle effects attach to it.
		controller.override_transform_ = model.transform;
		Transform skis = Build.Obj("Skis", model.transform).transform;

		// Each identifier is stored both on SkiEffects and in this class's statics. buildTrack and
		// buildLane read the statics to put the same descriptors on the track's animation events,
		// so the statics stay null until this method has run.
		effects.jump_pre_on_ident_ = jump_pre_on_ = param<SkiAnimationDesc>("jump_pre_on");
		effects.jump_land_ident_ = jump_land_ = param<SkiAnimationDesc>("jump_land");
		effects.rail_pre_on_ident_ = rail_pre_on_ = param<SkiAnimationDesc>("rail_pre_on");
		effects.rail_on_ident_ = rail_on_ = param<SkiAnimationDesc>("rail_on");
		effects.rail_land_ident_ = rail_land_ = param<SkiAnimationDesc>("rail_land");
		effects.rail_off_ident_ = rail_off_ = param<SkiAnimationDesc>("rail_off");
		controller.default_animation_perams_ = param<SkiAnimationDesc>("ski_reset");
		// The reset parameter lists all six jump and rail parameters as linked.
		controller.default_animation_perams_.linked_params_ = new SkiAnimationDesc[] { jump_pre_on_, jump_land_, rail_pre_on_, rail_on_, rail_land_, rail_off_ };
		controller.default_trick_id_ = param<SkiTrickDesc>("skier_idle");
		controller.trick_dir_param_ = param<SkiAnimationDesc>("trick_dir");
		controller.switch_param_ = param<SkiAnimationDesc>("switch");
		controller.speed_param_ = param<SkiAnimationDesc>("speed");
		controller.brake_param_ = param<SkiAnimationDesc>("brake");
		controller.balance_peram_ = param<SkiAnimationDesc>("balance");
		controller.grab_peram_ = param<SkiAnimationDesc>("grab");

		// sounds: SkiSoundController takes every AudioSource beside rail_land_on_
		SkiSoundController sound = skier.AddComponent<SkiSoundController>();
		Transform sources = Build.Obj("SkiSounds", skier.transform).transform;
		// Only rail_loop and snow_loop loop; the other four sources are one-shots.
		sound.rail_loop_ = source("rail_loop", sources, true);
		sound.rail_land_on_ = source("rail_land_on", sources, false);
		sound.rail_end_ = source("rail_end", sources, false);
		sound.snow_loop_ = source("snow_loop", sources, true);
		sound.snow_land_ = source("snow_land", sources, false);
		sound.snow_brake_ = source("snow_brake", sources, false);
		// Each one-shot's clip list is one element: the clip its source was given in source().
		sound.ski_audio_clips_.rail_land_on_ = new AudioClip[] { sound.rail_land_on_.clip };
		sound.ski_audio_clips_.rail_end_ = new AudioClip[] { sound.rail_end_.clip };
		sound.ski_audio_clips_.snow_land_ = new AudioClip[] { sound.snow_land_.clip };
		sound.ski_audio_clips_.snow_brake_ = new AudioClip[] { sound.snow_brake_.clip };

		// snow spray while riding, sparks on rails
		ParticleController particles = skier.AddComponent<ParticleController>();
		// Both systems are created under the prefabs object and attached to the skis; the air
		// effect is left empty.
		particles.riding_ = new AttachedParticle { system_ = Build.Add<ParticleSystem>("SnowSpray", prefabs), attached_transforms_ = new Transform[] { skis } };
		particles.rail_ = new AttachedParticle { system_ = Build.Add<ParticleSystem>("RailSparks", prefabs), attached_transforms_ = new Transform[] { skis } };
		particles.air_ = new AttachedParticle();
		return controller;
	}

	static AudioSource source(string name, Transform parent, bool loop)
	{
		// Each source gets a new clip named like the source, with a length of one second.
		AudioSource source = Build.Add<AudioSource>(name, parent);
		source.clip = new AudioClip();
		source.clip.name = name;
		source.clip.length = 1f;
		source.loop = loop;
		return source;
	}

	//---------------------------------------------------------------------
	// the track: points every step_ downhill along z
	static Vector3 at(float x, float z, float dy)
	{
		// Height falls 0.3 per unit of z, plus an offset. For example, z 10 with dy 2 gives y -3 +
		// 2 = -1.
		return new Vector3(x, -0.3f * z + dy, z);
	}

	static SimpleSpline spline(string name, Transform parent, float x, float z, int points, float dy = 0f)
	{
		// Point i sits at z + i·step_. A 5-point spline from z 0 covers 0 to 10, and end() then
		// returns 12.5, where the next spline starts.
		SimpleSpline s = Build.Add<SimpleSpline>(name, parent);
		s.spline_points_ = new SplinePoint[points];
		for (int i = 0; i < points; ++i)
		{
			s.spline_points_[i] = Build.Add<SplinePoint>("cp_" + i, s.transform);
			s.spline_points_[i].transform.position = at(x, z + i * step_, dy);
		}
		return s;
	}

	static float end(SimpleSpline s)
	{
		// The start of whatever follows s: one step past its last point.
		return s.LastPoint.transform.position.z + step_;
	}

	// the animator parameters the skier gets while on s: a value, or 2 for "1 once it leaves s" (the take-off's lip)
	static void anim(SimpleSpline s, SkiAnimationDesc[] descs, float[] values)
	{
		// Each descriptor gets one SkiAnimEventParam, paired by index with values, so values needs
		// at least as many entries as descs.
		SkiAnimEvent anim_event = s.gameObject.AddComponent<SkiAnimEvent>();
		anim_event.params_ = new SkiAnimEventParam[descs.Length];
		for (int i = 0; i < descs.Length; ++i)
		{
			anim_event.params_[i] = new SkiAnimEventParam();
			anim_event.params_[i].param_desc_ = descs[i];
			// A value of 1 or less gives a flat curve at that value. A value above 1 (the 2 used
			// on take-offs) gives a line from 0 at time 0.9 to 1 at time 1.
			anim_event.params_[i].param_curve_ = new ScaledCurve(values[i] > 1 ? AnimationCurve.Linear(0.9f, 0, 1, 1) : AnimationCurve.Linear(0, values[i], 1, values[i]), 1, 1);
		}
	}

	static SpeedBranchEntry entry(SimpleSpline s, SkiTrickDesc[] allowed)
	{
		// allowed_tricks_ is the feature's pool on a kicker's landing, and null on rails, exits
		// and crashes.
		SpeedBranchEntry branch = s.gameObject.AddComponent<SpeedBranchEntry>();
		branch.allowed_tricks_ = allowed;
		return branch;
	}

	// start, then per feature a SpeedControl spline with the three lanes (hard, medium, easy); from feature 2 on, the easy
	// lane of the feature before leads into a SpeedControl spline of its own that offers medium and easy (the code
	// shifts the choice by one after the easy section); then the finish
	static SimpleSpline buildTrack(FeatureDesc[] features, SkiTrickDesc[][] pools)
	{
		// ends[0] collects the last splines of the hard and medium lanes, and ends[1] those of the
		// easy lanes. Each group feeds the next feature's main control or easy control.
		Transform track = Build.Obj("Track", null).transform;
		SimpleSpline start = spline("Start", track, 0, 0, 5);
		// Before feature 1, only Start feeds the main control and the easy group is empty, so
		// feature 1 has no easy control.
		List<SimpleSpline>[] ends = { new List<SimpleSpline> { start }, new List<SimpleSpline>() };
		float z = end(start);
		// Control and finish splines set both landing parameters to 0.
		SkiAnimationDesc[] riding = { jump_land_, rail_land_ };
		for (int f = 0; f < features.Length; ++f)
		{
			SimpleSpline[] controls = new SimpleSpline[2];
			for (int group = 0; group < 2; ++group)
			{
				// Skips the easy control when no easy lane fed it, which happens only for feature
				// 1; controls[1] then stays null, and the null check below covers it.
				if (ends[group].Count == 0)
				{
					continue;
				}
				// Both controls start at the same z and are three points long, at x 0 for the main
				// control and x 6 for the easy one.
				controls[group] = spline("F" + (f + 1) + (group == 0 ? "_SpeedControl" : "_SpeedControlEasy"), track, group * 6, z, 3);
				anim(controls[group], riding, new float[] { 0, 0 });
				controls[group].gameObject.AddComponent<SpeedControl>().feature_ = features[f];
				foreach (SimpleSpline from in ends[group])
				{
					from.addOutConnection(controls[group], true);
				}
			}
			List<SimpleSpline>[] next_ends = { new List<SimpleSpline>(), new List<SimpleSpline>() };
			// next_z grows to the furthest lane end of this feature.
			float next_z = z;
			for (int lane = 0; lane < 3; ++lane)
			{
				// Lanes sit at x -5, 0 and 5 and all start where the main control ends. lane/2
				// sends hard (0) and medium (1) ends into group 0 and easy (2) into group 1.
				// Features 1-3 take the jib pool and become rails; features 4-6 take the jump pool
				// and become kickers. Feature 1 as a worked case: Start ends at 12.5, the control
				// covers 12.5-17.5 and ends at 20, the lanes begin at 20, and a rail lane ends at
				// 60, which becomes next_z.
				SimpleSpline takeoff = buildLane(track, "F" + (f + 1) + "_" + lanes_[lane], (lane - 1) * 5, end(controls[0]), pools[f < 3 ? 0 : 1], next_ends[lane / 2], ref next_z);
				foreach (SimpleSpline control in controls)
				{
					// The main control reaches all three take-offs. The easy control, when
					// present, reaches only the medium and easy ones (lane > 0).
					// choice_transforms_ grows in lane order, so the easy control's list is
					// medium, then easy.
					if (control && (control == controls[0] || lane > 0))
					{
						control.addOutConnection(takeoff, true);
						ArrayUtil.ArrayAdd(ref control.MySpeedControl.choice_transforms_, takeoff.transform);
					}
				}
			}
			// The ends just built become the inputs of the next feature's controls.
			ends = next_ends;
			z = next_z;
		}
		// The finish starts at the last feature's furthest lane end. Every remaining end joins it,
		// kicker crash splines included.
		SimpleSpline finish = spline("Finish", track, 0, z, 3);
		anim(finish, riding, new float[] { 0, 0 });
		foreach (List<SimpleSpline> group in ends)
		{
			foreach (SimpleSpline from in group)
			{
				from.addOutConnection(finish, true);
			}
		}
		return start;
	}

	// a lane: on rails the take-off branches onto the rail (balance points, then its own branch to the exit); on kickers
	// it branches to the landing (a trick of the feature landed) or the crash; the lane's last splines go into lane_ends
	static SimpleSpline buildLane(Transform track, string name, float x, float z, SkiTrickDesc[] pool, List<SimpleSpline> lane_ends, ref float next_z)
	{
		// The first trick of the pool decides the kind of lane: two-part pools make rail lanes. A
		// rail lane runs 40 in z (take-off 12.5, rail 17.5, exit 10). A kicker lane runs 25
		// (take-off 12.5, a gap of one step, landing 10).
		SimpleSpline takeoff = spline(name + "_Takeoff", track, x, z, 5);
		takeoff.gameObject.AddComponent<SpeedBranchOptions>();
		SimpleSpline[] landings;
		if (pool[0].is_two_part_)
		{
			// A value of 2 ramps rail_pre_on_ up over the last tenth of the take-off.
			anim(takeoff, new SkiAnimationDesc[] { rail_pre_on_ }, new float[] { 2 });
			// Seven points, raised 1 above the slope.
			SimpleSpline rail = spline(name + "_Rail", track, x, end(takeoff), 7, 1f);
			anim(rail, new SkiAnimationDesc[] { rail_pre_on_, rail_on_ }, new float[] { 0, 1 });
			entry(rail, null);
			rail.gameObject.AddComponent<SpeedBranchOptions>();
			// Balance events go on points 1 to 4 only, not on the first point or the last two.
			for (int i = 1; i < 5; ++i)
			{
				rail.spline_points_[i].gameObject.AddComponent<RailBalanceEvent>();
			}
			takeoff.addOutConnection(rail, true);
			// A rail lane has a single end, its exit, which turns rail_on_ off and rail_land_ on.
			landings = new SimpleSpline[] { spline(name + "_Exit", track, x, end(rail), 4) };
			anim(landings[0], new SkiAnimationDesc[] { rail_on_, rail_land_ }, new float[] { 0, 1 });
			entry(landings[0], null);
			rail.addOutConnection(landings[0], true);
		}
		else
		{
			anim(takeoff, new SkiAnimationDesc[] { jump_pre_on_ }, new float[] { 2 });
			// The landing sits 2 above the slope and the crash 1 below and 1.5 to the side. Both
			// start one step past the take-off's end and have the same length, so landings[0]
			// alone gives the lane's end z.
			landings = new SimpleSpline[] { spline(name + "_Landing", track, x, end(takeoff) + step_, 4, 2f), spline(name + "_Crash", track, x + 1.5f, end(takeoff) + step_, 4, -1f) };
			// Only the landing lists the feature's tricks; the crash allows none.
			entry(landings[0], pool);
			entry(landings[1], null);
			foreach (SimpleSpline landing in landings)
			{
				anim(landing, new SkiAnimationDesc[] { jump_pre_on_, jump_land_ }, new float[] { 0, 1 });
				takeoff.addOutConnection(landing, true);
				// the landing's end tells the race that the jump is over
				landing.gameObject.AddComponent<SpeedBranchOptions>();
			}
		}
		// Kicker lanes add both the landing and the crash here, so either path leads into the next
		// feature's control.
		lane_ends.AddRange(landings);
		// Taken as a max over the lanes; after a rail feature, the 40-long rail lanes set next_z.
		next_z = Mathf.Max(next_z, end(landings[0]));
		return takeoff;
	}

	//---------------------------------------------------------------------
	// UI pieces
	static PathChoiceWrapper route(string name, Transform parent, string caption)
	{
		// A choice button with a message dispatcher, a collider, a caption label and a "locked"
		// sprite.
		PathChoiceWrapper choice = Build.Add<PathChoiceWrapper>(name, parent);
		choice.message_dispatcher_ = choice.gameObject.AddComponent<UIButtonMessage>();
		choice.collider_ = choice.gameObject.AddComponent<Collider>();
		choice.text_label_ = Build.Label(name + "Label", choice.transform, caption);
		choice.locked_sprite_ = Build.Sprite(name + "Locked", choice.transform, "locked").gameObject;
		return choice;
	}

	// a button that sends down on press and up on release
	static UIButtonMessage pressButton(string name, Transform parent, GameObject target, string down, string up)
	{
		// The button's caption is its own name. This message fires on press; a second
		// UIButtonMessage on the same object sends up to the same target on release.
		UIButtonMessage press = Build.Button(name, parent, target, down, name);
		press.trigger = UIButtonMessage.Trigger.OnPress;
		UIButtonMessage release = press.gameObject.AddComponent<UIButtonMessage>();
		release.target = target;
		release.functionName = up;
		release.trigger = UIButtonMessage.Trigger.OnRelease;
		return press;
	}

	// a tutorial box with its text, hidden by its OK button when it has one
	static TutorialBox tutorial(string name, Transform parent, string text, bool with_ok)
	{
		// Every tutorial starts inactive. When there is an OK button, it sends HideTutorial to the
		// box itself.
		TutorialBox box = Build.Add<TutorialBox>(name, parent);
		Build.Label(name + "Text", box.transform, text);
		if (with_ok)
		{
			box.buttons_ = new GameObject[] { Build.Button(name + "Ok", box.transform, box.gameObject, "HideTutorial", "OK").gameObject };
		}
		box.gameObject.SetActive(false);
		return box;
	}

	static T tweened<T>(T widget) where T : Component
	{
		// Both tweens are added disabled.
		widget.gameObject.AddComponent<TweenAlpha>().enabled = false;
		widget.gameObject.AddComponent<TweenScale>().enabled = false;
		return widget;
	}

	static MomentumLevel level(string name, Transform parent)
	{
		// The back sprite is named from the lower-cased level name; "Hot" gives "momentum_hot".
		MomentumLevel level = Build.Add<MomentumLevel>(name, parent);
		level.lbl_text_ = Build.Label(name + "Label", level.transform, name);
		level.spr_back_ = tweened(Build.Sprite(name + "Back", level.transform, "momentum_" + name.ToLower()));
		level.spr_arrow_ = tweened(Build.Sprite(name + "Arrow", level.transform, "momentum_arrow"));
		level.active_text_color_ = Color.white;
		level.inactive_text_color_ = Color.grey;
		return level;
	}

	// a D/E/V card that slides in from below
	static TrickResultFeature card(string name, Transform parent, TrickResultFeature.FeatureType type, float x)
	{
		// The TweenPosition is read with GetComponent, not added here. It moves the card from y
		// -400 to y 0 in 0.3 s at the given x (-200, 0 and 200 are used). The card is placed at
		// the end point with the tween off.
		TrickResultFeature card = Build.Add<TrickResultFeature>(name, parent);
		card.feature_type_ = type;
		card.label_caption_ = Build.Label(name + "Caption", card.transform, string.Empty);
		card.label_value_ = Build.Label(name + "Value", card.transform, string.Empty);
		TweenPosition tween = card.GetComponent<TweenPosition>();
		tween.from = new Vector3(x, -400, 0);
		tween.to = new Vector3(x, 0, 0);
		tween.duration = 0.3f;
		tween.enabled = false;
		card.transform.localPosition = tween.to;
		return card;
	}

	// the trick button the trick bar clones five times
	static GameObject trickButton(Transform prefabs)
	{
		// Built under the prefabs object and left inactive; Create also deactivates the prefabs
		// object itself.
		TrickButtonWrapper button = Build.Add<TrickButtonWrapper>("TrickButton", prefabs);
		button.button_message_ = button.gameObject.AddComponent<UIButtonMessage>();
		tweened(button);
		button.sprite_ = Build.Sprite("TrickBg", button.transform, "trick_button");
		button.switch_sprite_ = Build.Sprite("TrickSwitch", button.transform, "switch");
		button.label_ = Build.Label("TrickName", button.transform, string.Empty);
		button.ref_pos_label_ = Build.Obj("LabelPos", button.transform).transform;
		button.ref_pos_label_flipped_ = Build.Obj("LabelPosFlipped", button.transform).transform;
		button.sprite_locked_ = Build.Sprite("TrickLocked", button.transform, "locked");
		button.gameObject.AddComponent<TrickSelectButtonPress>().pressed_sprite_ = Build.Sprite("TrickPressed", button.transform, "trick_pressed");
		button.gameObject.SetActive(false);
		return button.gameObject;
	}

	//---------------------------------------------------------------------
	// the HUD of the playing state: pause button, momentum levels, speed bar with the trick's window, trick buttons
	static SpeedControlBar buildHud(SkiRaceGameScene race, Transform playing, Transform prefabs)
	{
		// The pause button sends moveToPausedState to the race and is captioned "II".
		GameObject hud = Build.Obj("HUD", playing);
		hud.AddComponent<PauseController>().pause_obj_ = Build.Button("Pause", hud.transform, race.gameObject, "moveToPausedState", "II").gameObject;

		SpeedControlBar bar = Build.Add<SpeedControlBar>("SpeedBar", hud.transform);
		// Three momentum colours for the three levels built below.
		bar.momentum_color_ = new Color[] { Color.red, Color.cyan, Color.yellow };
		bar.hot_cool_yours_wrapper_ = Build.Add<HotCoolYoursWrapper>("Momentum", bar.transform);
		bar.hot_cool_yours_wrapper_.level_hot_ = level("Hot", bar.hot_cool_yours_wrapper_.transform);
		bar.hot_cool_yours_wrapper_.level_cool_ = level("Cool", bar.hot_cool_yours_wrapper_.transform);
		bar.hot_cool_yours_wrapper_.level_yours_ = level("Yours", bar.hot_cool_yours_wrapper_.transform);

		SpeedBarWrapper speed = Build.Add<SpeedBarWrapper>("Speed", bar.transform);
		speed.min_pos_ = Build.Obj("SpeedMin", speed.transform).transform;
		speed.max_pos_ = Build.Obj("SpeedMax", speed.transform).transform;
		// The speed range runs from SpeedMin at the local origin to SpeedMax 400 units to the
		// right.
		speed.max_pos_.localPosition = new Vector3(400, 0, 0);
		speed.scaled_bar_ = Build.Sprite("SpeedFill", speed.transform, "speed_fill");
		speed.scaled_bar_.gameObject.AddComponent<TweenColor>().enabled = false;
		speed.scaled_bar_.gameObject.AddComponent<TweenAlpha>().enabled = false;
		TrickTargetWrapper target = Build.Add<TrickTargetWrapper>("TrickTarget", speed.transform);
		target.Scaled_target_ = Build.Sprite("TargetWindow", target.transform, "target_window");
		// The target centre and the trick text each get their own UIPanel under the target; the
		// centre panel fades in 0.2 s.
		GameObject center = Build.Obj("TargetCenterPanel", target.transform);
		center.AddComponent<UIPanel>();
		TweenAlpha center_fade = center.AddComponent<TweenAlpha>();
		center_fade.duration = 0.2f;
		center_fade.enabled = false;
		target.center_ = Build.Sprite("TargetCenter", center.transform, "target_center");
		GameObject text = Build.Obj("TrickPanel", target.transform);
		text.AddComponent<UIPanel>();
		tweened(text.transform);
		target.trick_text_ = Build.Label("TrickText", text.transform, string.Empty);
		target.text_back_ = Build.Sprite("TrickTextBack", text.transform, "trick_text_back");
		speed.trick_target_ = target;
		bar.speed_bar_wrapper_ = speed;

		TrickControlBar tricks = Build.Add<TrickControlBar>("Tricks", hud.transform);
		tricks.gameObject.AddComponent<Slowmo>().enabled = false;
		tricks.Button_prefab_ = trickButton(prefabs);
		// Five slots 80 apart going down: y 0, -80, -160, -240 and -320.
		tricks.button_transforms_ = new Transform[5];
		for (int i = 0; i < tricks.button_transforms_.Length; ++i)
		{
			tricks.button_transforms_[i] = Build.Obj("TrickSlot" + (i + 1), tricks.transform).transform;
			tricks.button_transforms_[i].localPosition = new Vector3(0, -80 * i, 0);
		}
		// beside the slots it is placed by: it goes with the trick bar when the choice is over
		tricks.trick_tutorial_ = tutorial("TrickTutorial", tricks.transform, "Pick a trick", false);
		// The bar and the trick bar hold references to each other.
		tricks.speed_control_bar_ = bar;
		bar.trick_controll_bar_ = tricks;
		return bar;
	}

	//---------------------------------------------------------------------
	// playing: watching (and grabbing), path choice, speed control, rail balance, with the HUD on top
	static void buildPlaying(SkiRaceGameScene race, Transform prefabs)
	{
		// The four sub-states are exclusive children of Playing. The HUD, built first, is listed
		// below as always on top.
		SkiPlayingState playing = Build.Add<SkiPlayingState>("Playing", race.transform);
		ExclusiveChild sub_states = playing.gameObject.AddComponent<ExclusiveChild>();
		SpeedControlBar bar = buildHud(race, playing.transform, prefabs);

		SkiWatchPlayState watch = Build.Add<SkiWatchPlayState>("Watch", playing.transform);
		watch.control_bar_ = bar;
		GameObject evaluation = Build.Obj("EvaluationPanel", watch.transform);
		evaluation.AddComponent<TweenPosition>().enabled = false;
		evaluation.AddComponent<TweenAlpha>().enabled = false;
		watch.evaluation_label_ = Build.Label("Evaluation", evaluation.transform, string.Empty);
		// The grab button sends grabOn on press and grabOff on release to the watch object, whose
		// JumpGrabState holds it.
		watch.gameObject.AddComponent<JumpGrabState>().grab_btn_ = pressButton("Grab", watch.transform, watch.gameObject, "grabOn", "grabOff").gameObject;
		watch.momentum_tutorial_ = tutorial("MomentumTutorial", watch.transform, "Clean tricks raise your momentum: Hot, Cool, Yours", true);
		// Hangs under the HUD rather than under a sub-state.
		playing.final_tutorial_ = tutorial("FinalTutorial", bar.transform.parent, "Last feature done: ride on to the finish", true);

		SkiPathChooseState choose = Build.Add<SkiPathChooseState>("PathChoice", playing.transform);
		choose.gameObject.AddComponent<Slowmo>();
		choose.path_a_ = route("PathA", choose.transform, "A");
		choose.path_b_ = route("PathB", choose.transform, "B");
		choose.path_c_ = route("PathC", choose.transform, "C");

		// braking: slow motion while the touch is held (sub_time_on_brake_ is then the time held, else 0)
		SkiSpeedControlState speed = Build.Add<SkiSpeedControlState>("SpeedControl", playing.transform);
		speed.controll_bar_ = bar;
		speed.gameObject.AddComponent<Slowmo>().unending_ = true;
		speed.gameObject.AddComponent<InputMonitor>();
		// Drops from 1 at 0 to 0.4 at 0.01.
		speed.slomo_effect = new ScaledCurve(AnimationCurve.Linear(0, 1, 0.01f, 0.4f), 1, 1);
		speed.i_button_ = tweened(Build.Add<InputButton>("BrakeButton", speed.transform));
		speed.break_button_ = Build.Sprite("BrakeIcon", speed.i_button_.transform, "brake");
		speed.brake_tutorial_ = tutorial("BrakeTutorial", speed.transform, "Touch and hold to brake into the trick's window", false);

		RailControllState rail = Build.Add<RailControllState>("Rail", playing.transform);
		rail.speed_bar_ = bar;
		rail.gameObject.AddComponent<Slowmo>().event_finish_time_ = 1f;
		// 0 at both ends, +0.1 at a quarter and -0.1 at three quarters.
		rail.noise_curve = new ScaledCurve(new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 0.1f), new Keyframe(0.75f, -0.1f), new Keyframe(1, 0)), 1, 1);
		rail.buttons_ = new ButtonSelector[] {
			pressButton("RailLeft", rail.transform, rail.gameObject, "leftDown", "leftUp").gameObject.AddComponent<ButtonSelector>(),
			pressButton("RailRight", rail.transform, rail.gameObject, "rightDown", "rightUp").gameObject.AddComponent<ButtonSelector>() };
		rail.balance_tutorial_ = tutorial("BalanceTutorial", rail.transform, "Press left and right to keep your balance", false);
		// The balance tutorial's buttons are the left and right rail buttons themselves; it has no
		// OK button.
		rail.balance_tutorial_.buttons_ = System.Array.ConvertAll(rail.buttons_, button => button.gameObject);

		// Watch is the sub-state switched to first.
		sub_states.switch_object_ = watch.transform;
		sub_states.always_on_top_ = new Transform[] { bar.transform.parent };
		foreach (Component state in new Component[] { watch, choose, speed, rail })
		{
			state.gameObject.SetActive(false);
		}
		// Only Watch and SpeedControl are listed as pauseable; PathChoice and Rail are not.
		playing.pauseable_states_ = new Transform[] { watch.transform, speed.transform };
	}

	//---------------------------------------------------------------------
	static SkiIntroState buildIntro(SkiRaceGameScene race)
	{
		// Continue sends StartEvent to the intro; Create hangs the track's start spline on
		// start_spline_.
		SkiIntroState intro = Build.Add<SkiIntroState>("Intro", race.transform);
		intro.choose_route_ = Build.Label("ChooseRoute", intro.transform, "Choose your route").gameObject;
		intro.choice_hard_ = route("RouteHard", intro.transform, "Hard");
		intro.choice_med_ = route("RouteMedium", intro.transform, "Medium");
		intro.choice_easey_ = route("RouteEasy", intro.transform, "Easy");
		intro.simple_continue_btn_ = Build.Button("Continue", intro.transform, intro.gameObject, "StartEvent", "Continue").gameObject;
		intro.tutorial_ = tutorial("IntroTutorial", intro.transform, "Pick a route, then brake, pick tricks and balance on the rails", true);
		return intro;
	}

	static void buildResults(SkiRaceGameScene race)
	{
		// Two panels, score then ranking, listed in states_ in that order.
		SkiResultState results = Build.Add<SkiResultState>("Results", race.transform);
		GameObject score = Build.Obj("ResultsScore", results.transform);
		results.alpha_ = score.AddComponent<TweenAlpha>();
		results.scaler_ = score.AddComponent<TweenScale>();
		results.label_total_score = Build.Label("Total", score.transform, string.Empty);
		results.label_name_ = Build.Label("Nick", score.transform, string.Empty);
		results.spr_flag_ = Build.Sprite("Flag", score.transform, string.Empty);
		// The three cards sit at x -200, 0 and 200.
		results.trick_difficulty_ = card("Difficulty", score.transform, TrickResultFeature.FeatureType.Difficulty, -200);
		results.trick_execution_ = card("Execution", score.transform, TrickResultFeature.FeatureType.Execution, 0);
		results.trick_variation_ = card("Variation", score.transform, TrickResultFeature.FeatureType.Variation, 200);
		Build.Button("Replay", score.transform, results.gameObject, "ShowReplay", "Replay");
		results.continue_button_ = Build.Button("Restart", score.transform, results.gameObject, "RestartEvent", "Continue").gameObject;
		Build.Button("ShowRanking", score.transform, results.gameObject, "showRanking", "Ranking");

		// the ranking panel: the ranks of the race's upload and three rows of friends (the results make them from the first)
		GameObject ranking = Build.Obj("ResultsRanking", results.transform);
		results.global_rank_ = Build.Label("GlobalRank", ranking.transform, string.Empty);
		results.country_rank_ = Build.Label("CountryRank", ranking.transform, string.Empty);
		results.friend_rankings_ = new RankingEntry[3];
		for (int i = 0; i < results.friend_rankings_.Length; ++i)
		{
			results.friend_rankings_[i] = MenuScene.rankingEntry("Friend" + (i + 1), ranking.transform);
		}
		Build.Button("RankingDone", ranking.transform, results.gameObject, "rankingFinished", "Continue");
		results.states_ = new GameObject[] { score, ranking };
	}

	static void buildReplay(SkiRaceGameScene race)
	{
		SkiReplayState replay = Build.Add<SkiReplayState>("Replaying", race.transform);
		replay.feature_difficulty_ = card("ReplayDifficulty", replay.transform, TrickResultFeature.FeatureType.Difficulty, -200);
		replay.feature_execution_ = card("ReplayExecution", replay.transform, TrickResultFeature.FeatureType.Execution, 0);
		replay.feature_variation_ = card("ReplayVariation", replay.transform, TrickResultFeature.FeatureType.Variation, 200);
		// Skip sends Skip to the replay state.
		Build.Button("Skip", replay.transform, replay.gameObject, "Skip", "Skip");
	}

	// the pause menu takes input alone (its layer is the only one the UI camera listens to while paused)
	static void buildPaused(SkiRaceGameScene race, UICamera ui)
	{
		PausedState paused = Build.Add<PausedState>("Paused", race.transform);
		// The paused object sits on the message box layer itself.
		paused.gameObject.layer = Build.message_box_layer_;
		paused.ui_cam_ = ui;
		// Each layer n adds the bit 1 << n. While paused, the camera draws the gui and message box
		// layers but takes events from the message box layer only.
		paused.paused_render_mask_ = (1 << Build.gui_layer_) | (1 << Build.message_box_layer_);
		paused.uicam_event_mask_ = 1 << Build.message_box_layer_;
		Build.Label("PausedTitle", paused.transform, "Paused");
		Build.Button("Resume", paused.transform, race.gameObject, "moveFromPausedState", "Resume");
		Build.Button("PauseRestart", paused.transform, race.gameObject, "restartFromPausedState", "Restart");
	}

	//---------------------------------------------------------------------
	// the race scene starts active (its singletons register) and shows its intro from its Start on; the skier, the
	// track and the prefabs are top-level objects
	public static SkiRaceGameScene Create(Transform parent, UICamera ui)
	{
		// Build order matters: the skier first, since it fills the descriptor statics, then the
		// pools and features, then the intro with the track on start_spline_, then the other
		// states.
		SkiRaceGameScene race = Build.Add<SkiRaceGameScene>("RaceScene", parent);
		ExclusiveChild states = race.gameObject.AddComponent<ExclusiveChild>();
		race.gameObject.AddComponent<IgnoreTimeScale>();
		// A top-level object on the gui layer that holds the particle systems and the trick button
		// template; it is deactivated before returning.
		GameObject prefabs = Build.Obj("Prefabs", null);
		prefabs.layer = Build.gui_layer_;
		race.ski_controller_ = buildSkier(prefabs.transform);

		SkiTrickDesc[] jib = tricks(jib_names_, true);
		SkiTrickDesc[] jump = tricks(jump_names_, false);
		// The rail pool feeds only the features' balance lists; the track gets just the jib and
		// jump pools.
		race.features_ = buildFeatures(jib, tricks(rail_names_, false), jump);
		SkiIntroState intro = buildIntro(race);
		intro.start_spline_ = buildTrack(race.features_, new SkiTrickDesc[][] { jib, jump });
		// The intro is the state the race switches to first.
		states.switch_object_ = intro.transform;
		buildPlaying(race, prefabs.transform);
		buildResults(race);
		buildReplay(race);
		buildPaused(race, ui);
		Build.Add<RaceEnd>("RaceEnd", race.transform);
		// Every child state ends inactive, the intro included.
		for (int i = 0; i < race.transform.childCount; ++i)
		{
			race.transform.GetChild(i).gameObject.SetActive(false);
		}
		prefabs.SetActive(false);
		return race;
	}
}
