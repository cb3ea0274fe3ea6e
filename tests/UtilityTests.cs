/*
 * Checks sound, effects, input, timing, serialization and small helpers. Race runs one first-run
 * race a single time and keeps what it observed in static strings; Job1 to Job3 only read those.
 * The other tests build a small scene with Scene, which registers a builder under level 99, loads
 * it and steps one frame, then drive time with Frames, which holds the given touches while
 * stepping fixed 1/30 s frames. Scene first resets the time scale and the touches, so each such
 * test starts at normal speed with no finger down.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Issue 11: sound, effects, input, timing and utility jobs, then the helper rules they rest on.
public class UtilityTests
{
	/// <summary>
	/// Frames(1f) is 30 steps; Frames(frame_) is one step.
	/// </summary>
	const float frame_ = 1f / 30f;

	// a scene of these objects (fields set before Awake, as a loaded scene), on a clean clock and input
	static void Scene(System.Action build)
	{
		// Resets the clock and the input so slow motion or touches from an earlier test do not
		// carry over.
		Time.timeScale = 1f;
		Input.SetTouches();
		Application.sceneBuilders[99] = build;
		Application.LoadLevel(99);
		PlayerLoop.Step(frame_);
	}

	static void Frames(float seconds, params Touch[] touches)
	{
		Input.SetTouches(touches);
		// round(seconds / frame_) steps with the same touches: 1.1 s is 33 steps.
		for (int i = 0; i < Mathf.RoundToInt(seconds / frame_); ++i) PlayerLoop.Step(frame_);
	}

	static Touch T(int finger, float x, TouchPhase phase)
	{
		// x is a fraction of the screen width and y a fixed 360 pixels: 0.8 gives 0.8 × width.
		return new Touch(finger, new Vector2(x * Screen.width, 360), phase, 1);
	}

	/// <summary>
	/// Appends each notification's name to got_, so the order of the callbacks can be checked as
	/// one string.
	/// </summary>
	class Listener : SkiStateNotificationInterface
	{
		public string got_ = "";
		public override void onIDLE(SkiController c) { got_ += "IDLE "; }
		public override void onRIDING(SkiController c) { got_ += "RIDING "; }
		public override void onAIR(SkiController c) { got_ += "AIR "; }
		public override void onRAIL(SkiController c) { got_ += "RAIL "; }
		public override void onLandOnRail(SkiController c) { got_ += "LandOnRail "; }
		public override void onLandOnGround(SkiController c) { got_ += "LandOnGround "; }
		public override void onRailToAir(SkiController c) { got_ += "RailToAir "; }
		public override void onGroundToAir(SkiController c) { got_ += "GroundToAir "; }
	}

	// One race run shared by jobs 1-3: a first run's race from the main menu on the easy route until the trick tutorial
	// stops it. Kept: its log, what a listener registered with SkiEffects heard, the frames where the particle sets
	// disagreed with the effects state, the momentum level before and after the start, the snow loop at the end, and the
	// sound each logged evaluation must give by its points (a percentage, a perfect, a miss's wondering crowd), and the
	// stinger each rise of the HUD's momentum level must give.
	static string ride_, heard_, wrong_, levels_, snow_loop_, evaluations_, stingers_;

	static void Race()
	{
		// The run happens once; later calls reuse the cached strings.
		if (ride_ != null) return;
		Game.Start();
		foreach (string click in new[] { "AT", "NationConfirm", "Play", "MessageOk", "Race", "IntroTutorialOk" })
		{
			Player.Execute("click " + click);
			Player.Wait(2);
		}
		SkiEffects fx = Game.Find<SkiEffects>("Skier");
		ParticleController p = fx.GetComponent<ParticleController>();
		Listener listener = fx.gameObject.AddComponent<Listener>();
		fx.addInterface(listener);
		MomentumSoundController momentum = MomentumSoundController.Instance;
		// Starts with the sound level before the route click; the two levels after it are added
		// next, giving "FAIL HOT HOT" in Job2.
		levels_ = momentum.old_sound_level_.ToString();
		wrong_ = "";
		stingers_ = "";
		HotCoolYoursWrapper hud = SkiRaceGameScene.Instance.gameObject.GetComponentsInChildren<HotCoolYoursWrapper>(true)[0];
		int level = 0;
		ride_ = Game.Log(() =>
		{
			Player.Execute("click RouteEasy");
			levels_ += " " + momentum.old_sound_level_ + " " + JukeboxPlayer.Instance.current_sound_level_;
			for (float t = 0; t < 75; t += Player.FrameStep)
			{
				Player.Wait(0);
				// Instance 0 of the riding and rail systems must emit exactly while the effects
				// state is RIDING or RAIL respectively; each frame they disagree adds the state's
				// name.
				if (p.riding_.created_instances_[0].enableEmission != (fx.current_effects_state_ == SkiEffects.EffectState.RIDING)
					|| p.rail_.created_instances_[0].enableEmission != (fx.current_effects_state_ == SkiEffects.EffectState.RAIL))
				{
					wrong_ += fx.current_effects_state_ + " ";
				}
				// Only a rise to a positive HUD level counts: to 1 it is momentum_cool, to any
				// higher level momentum_yours; a drop to 0 adds nothing.
				stingers_ += hud.current_lvl_ != level && hud.current_lvl_ > 0 ? (hud.current_lvl_ == 1 ? "momentum_cool " : "momentum_yours ") : "";
				level = hud.current_lvl_;
			}
		});
		heard_ = listener.got_;
		evaluations_ = string.Join(" ", SkiRaceGameScene.Instance.race_pregress_.getListOfEntriesForFeatureID(1, 2, 3, 4, 5, 6).ConvertAll(entry =>
		{
			int points = Mathf.RoundToInt(entry.evaluation_factor_ * 100);
			// Same rounding as the HUD: 0.995 rounds to 100, a perfect; 0 or below is a miss.
			return points == 100 ? "perfect" : points > 0 ? "percent" : "crowd_wondering_small";
		}));
		SkiSoundController sound = fx.GetComponent<SkiSoundController>();
		snow_loop_ = "mute " + sound.snow_loop_.mute + ", playing " + sound.snow_loop_.isPlaying;
		// The tutorial stop leaves time altered, so it is put back for the later tests.
		Time.timeScale = 1f;
	}

	[Fact]
	public void Job1_SkierSoundsFollowTheRide()
	{
		Race();
		// (.|\n)* spans log lines, so only the order of these plays is checked.
		Assert.Matches("snow_loop: play(.|\n)*rail_land_on: play(.|\n)*rail_loop: play(.|\n)*rail_end: play(.|\n)*snow_land: play(.|\n)*snow_loop: play", ride_);
		// the race stops for the trick tutorial: the brake sounds once, the sources mute, the snow loop fades out and stops
		Assert.Single(ride_.Split('\n'), line => line.Contains("snow_brake: play snow_brake"));
		Assert.Equal("mute True, playing False", snow_loop_);
	}

	[Fact]
	public void Job2_MomentumSoundsFollowTheRacesEvaluations()
	{
		Race();
		Assert.Equal("FAIL HOT HOT", levels_);
		// \b keeps longer sound names from matching; the plays must follow the entries one to one
		// and in order.
		MatchCollection played = Regex.Matches(ride_, "play (percent|perfect|crowd_wondering_small)\\b");
		Assert.Equal(evaluations_, string.Join(" ", played.Select(m => m.Groups[1].Value)));
		// the first race's rail at feature 2 is balanced for the rider: the momentum rises, to Cool or Yours, with its stinger
		Assert.NotEmpty(stingers_);
		// Each stinger play adds a trailing space, matching the format of stingers_.
		Assert.Equal(stingers_, string.Concat(Regex.Matches(ride_, "play (momentum_cool|momentum_yours)").Select(m => m.Groups[1].Value + " ")));
	}

	[Fact]
	public void Job3_EffectsStateReachesListenersAndParticles()
	{
		Race();
		// A prefix: the ride's transitions through the first two features must reach the listener
		// in this order.
		Assert.StartsWith("RIDING GroundToAir AIR LandOnRail RAIL RailToAir AIR LandOnGround RIDING GroundToAir AIR LandOnRail RAIL ", heard_);
		Assert.Equal("", wrong_);

		// a system's instance sits at its attachment, which keeps its place
		Transform skis = null;
		ParticleController particles = null;
		Scene(() =>
		{
			GameObject skier = Build.Obj("Skier", null);
			skier.AddComponent<SkiEffects>();
			skis = Build.Obj("Skis", skier.transform).transform;
			skis.localPosition = new Vector3(0, -1, 0);
			particles = skier.AddComponent<ParticleController>();
			particles.riding_ = new AttachedParticle { system_ = Build.Add<ParticleSystem>("SnowSpray", null), attached_transforms_ = new[] { skis } };
			// The rail and air slots share one empty AttachedParticle.
			particles.rail_ = particles.air_ = new AttachedParticle();
		});
		Assert.Equal(new Vector3(0, -1, 0), skis.localPosition);
		Assert.Same(skis, particles.riding_.created_instances_[0].transform.parent);
		// The instance becomes a child of the skis at local zero, while the skis keep their own
		// offset.
		Assert.Equal(Vector3.zero, particles.riding_.created_instances_[0].transform.localPosition);
	}

	[Fact]
	public void Job4_SlowmoCurveAndRealTimeTimer()
	{
		Slowmo slowmo = null;
		TimedEvent timer = null;
		Scene(() =>
		{
			slowmo = Build.Add<Slowmo>("Slowmo", null);
			timer = Build.Add<TimedEvent>("Timer", null);
			slowmo.enabled = timer.enabled = false;
		});
		List<TimedEvent> finished = new List<TimedEvent>();
		timer.setTimer(0.9f, finished.Add, true);
		// as RailControllState starts a rail's slow motion
		slowmo.setTimeCurve(2f, AnimationCurve.Linear(0, 1, 1, 0.5f));
		slowmo.setTimer(2f, finished.Add, true);
		Frames(1f);
		// Halfway through the 2 s curve from 1 to 0.5 the scale is 0.75; the 0.9 s timer has
		// already finished.
		Assert.Equal(0.75f, Time.timeScale, 2);
		Assert.Equal(new[] { timer }, finished);
		Frames(1.1f);
		// By 2.1 s the curve has ended: time is back to 1 and slowmo has reported.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { timer, slowmo }, finished);

		// a constant factor (as SkiSpeedControlState brakes), ended by the caller
		slowmo.ConstTimeFac = 0.25f;
		slowmo.setTimer(5f, null, true);
		Frames(0.5f);
		Assert.Equal(0.25f, Time.timeScale);
		slowmo.FinishEvent();
		// FinishEvent ends the constant factor at once.
		Assert.Equal(1f, Time.timeScale);

		// a constant factor of zero does not stop the clock: the event still ends
		slowmo.ConstTimeFac = 0f;
		slowmo.setTimer(0.5f, finished.Add, true);
		Frames(1f);
		Assert.Equal(1f, Time.timeScale);
		// The zero factor ends after its 0.5 s, reports a second time and leaves time at 1.
		Assert.Equal(new[] { timer, slowmo, slowmo }, finished);
	}

	[Fact]
	public void Job5_TouchAreasTapsSwipesAndLiveFinger()
	{
		InputMonitor monitor = null;
		Scene(() => monitor = Build.Add<InputMonitor>("Monitor", null));
		string got = "";
		// the brake area as SkiSpeedControlState registers it, and a swipe area left of it
		monitor.registerInputArea<InputMode>("break", InputType.TAP, new Rect(Screen.width * 0.3f, 0, Screen.width, Screen.height), m => got += "break " + m + " ");
		monitor.registerInputArea<InputMode>("swipe", InputType.SWIPE, new Rect(0, 0, Screen.width * 0.3f, Screen.height), m => got += m + " ");
		Vector2 pos = Vector2.zero;
		Frames(frame_, T(0, 0.8f, TouchPhase.Began));
		// A touch at 0.8 is inside the brake area only.
		Assert.True(monitor.IsInputActive("break", ref pos));
		Assert.False(monitor.IsInputActive("swipe", ref pos));
		Frames(frame_, T(0, 0.8f, TouchPhase.Ended));
		Assert.False(monitor.IsInputActive("break", ref pos));
		// Both swipes stay in the left area: 0.25 to 0.05 reads LEFT, 0.05 to 0.28 reads RIGHT.
		foreach (float[] swipe in new[] { new[] { 0.25f, 0.05f }, new[] { 0.05f, 0.28f } })
		{
			Frames(frame_, T(0, swipe[0], TouchPhase.Began));
			Frames(frame_, T(0, swipe[1], TouchPhase.Moved));
			Frames(frame_, T(0, swipe[1], TouchPhase.Ended));
		}
		Assert.Equal("break INPUT_START break INPUT_RELEASE LEFT RIGHT ", got);

		// finger 0 lifts while finger 1 holds the brake: the brake is live where finger 1 is
		Frames(frame_, T(0, 0.1f, TouchPhase.Began), T(1, 0.9f, TouchPhase.Began));
		Frames(frame_, T(0, 0.1f, TouchPhase.Ended), T(1, 0.6f, TouchPhase.Moved));
		Assert.True(monitor.IsInputActive("break", ref pos));
		// The live position follows finger 1 to 0.6 of the width.
		Assert.Equal(0.6f * Screen.width, pos.x);
		// A frame with no touches lets the held brake go before the areas are cleared.
		Frames(frame_);

		// an area registered with a plain callback hears a tap's start and release
		monitor.clearAllInputAreas();
		monitor.registerInputArea("plain", InputType.TAP, new Rect(0, 0, Screen.width, Screen.height), () => got += "plain ");
		got = "";
		Frames(frame_, T(0, 0.5f, TouchPhase.Began));
		Frames(frame_, T(0, 0.5f, TouchPhase.Ended));
		// The plain callback runs once on the start and once on the release.
		Assert.Equal("plain plain ", got);
	}

	[Fact]
	public void Job6_InputLoggerRecordsTheTrail()
	{
		InputLogger logger = null;
		Scene(() =>
		{
			Camera cam = Build.Add<Camera>("Main Camera", null);
			cam.gameObject.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 10, 0);
			// The camera is 10 units above the origin looking straight down, so screen points at
			// depth 10 land on the y = 0 plane.
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			logger = Build.Add<InputLogger>("InputLogger", null);
		});
		Frames(frame_, T(0, 0.5f, TouchPhase.Began));
		Frames(frame_, T(0, 0.501f, TouchPhase.Moved));
		Frames(frame_, T(0, 0.75f, TouchPhase.Moved));
		Frames(frame_, T(0, 0.75f, TouchPhase.Ended));
		Frames(0.5f);
		InputLog[] trail = logger.logged_input_.ToArray();
		// Two points remain; the newest comes first.
		Assert.Equal(2, trail.Length);
		// The older point is at screen centre, which maps to world x 0.
		Assert.Equal(0f, trail[1].position_.x, 3);
		Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(0.75f * Screen.width, 360, 10)).x, trail[0].position_.x, 3);
		Assert.True(trail[0].time_ > trail[1].time_);
	}

	[Fact]
	public void Job7_SerializerRoundTrips()
	{
		SpeedMomentumSetting setting = new SpeedMomentumSetting();
		setting.rider_range_.SetRange(2.5f, 9f);
		string path = Path.GetTempFileName();
		Serializer.SerializeObjectAsBinaryFileStream(path, setting);
		Assert.Equal(9f, Serializer.DeserializeObjectFromBinaryFileStream<SpeedMomentumSetting>(path).rider_range_.max_);
		byte[] bytes = null;
		Serializer.SerializeObjectAsMemoryStream(ref bytes, setting);
		// The file and memory-stream paths give identical bytes.
		Assert.Equal(File.ReadAllBytes(path), bytes);
		Assert.Equal(2.5f, Serializer.DeserializeObjectFromMemoryStream<SpeedMomentumSetting>(bytes).rider_range_.min_);
		File.Delete(path);

		SpeedMomentumSetting back = Serializer.DeserializeObjectFromXML<SpeedMomentumSetting>(Serializer.SerializeObjectAsXML(setting));
		// The XML round trip keeps the set range and the animation range's defaults 0.1 and 1.
		Assert.Equal(new[] { 2.5f, 9f, 0.1f, 1f }, new[] { back.rider_range_.min_, back.rider_range_.max_, back.animation_range_.min_, back.animation_range_.max_ });
		// Broken XML gives null rather than an exception.
		Assert.Null(Serializer.DeserializeObjectFromXML<SpeedMomentumSetting>("<broken"));
	}

	// the Animator stand-in keeps the parameters but has no getter the scripts call
	static object Param(Animator animator, string name)
	{
		// params_ is private, so it is read by reflection; an unknown name throws
		// KeyNotFoundException from the dictionary indexer.
		FieldInfo parameters = typeof(Animator).GetField("params_", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((Dictionary<string, object>)parameters.GetValue(animator))[name];
	}

	[Fact]
	public void Job8_SkierAnimTestScriptDrivesTheAnimator()
	{
		SkierAnimTestScript script = null;
		Scene(() => script = Build.Add<Animator>("Skier", null).gameObject.AddComponent<SkierAnimTestScript>());
		Animator animator = script.GetComponent<Animator>();
		// Speed reads 15 after the first frame; direction and trick id are copied on the next
		// frame, with Jump left at 0.
		Assert.Equal(15f, Param(animator, "Speed"));
		script.currentDirection = -0.5f;
		script.trickId = 7;
		Frames(frame_);
		Assert.Equal(-0.5f, Param(animator, "Direction"));
		Assert.Equal(7, Param(animator, "Trick_ID"));
		Assert.Equal(0, Param(animator, "Jump"));
	}

	[Fact]
	public void MomentumCrowdAndStingersFollowTheLevelAndTheCounters()
	{
		Game.Start();
		MomentumSoundController momentum = MomentumSoundController.Instance;
		// as SkiPlayingState starts a race, then SpeedControlBar reports each evaluation: points, then the momentum level
		System.Func<float, MomentumSoundLevel, string> trick = (points, level) => Game.Log(() => { momentum.triggerEvaluationSound(points); momentum.setEvaluation(level); });
		momentum.reset();
		// reset starts the jukebox at HOT.
		Assert.Equal(MomentumSoundLevel.HOT, JukeboxPlayer.Instance.current_sound_level_);
		string cool = trick(60, MomentumSoundLevel.COOL);
		Assert.Matches("play percent(.|\n)*play crowd_clapping_(.|\n)*play momentum_cool", cool);
		Assert.Equal(MomentumSoundLevel.COOL, JukeboxPlayer.Instance.current_sound_level_);
		// A second COOL does not repeat the stinger: stingers play only on a rise.
		Assert.DoesNotContain("momentum_cool", trick(70, MomentumSoundLevel.COOL));
		// 60 points gives clapping, 80 cheering, 90 the big cheering.
		Assert.Contains("play crowd_cheering_", trick(80, MomentumSoundLevel.COOL));

		Assert.Matches("play crowd_cheering_big(.|\n)*play momentum_yours", trick(90, MomentumSoundLevel.YOURS));
		Assert.Equal(MomentumSoundLevel.YOURS, JukeboxPlayer.Instance.current_sound_level_);

		// a miss boos, starts no stinger and is not counted
		string miss = trick(0, MomentumSoundLevel.HOT);
		Assert.Contains("play crowd_booing_", miss);
		Assert.DoesNotContain("momentum_", miss);
		// The four hits before the miss stay counted.
		Assert.Equal(4, momentum.num_succ_tricks_in_a_row_);
	}

	[Fact]
	public void ScaledCurveScalesInAndOutAndMirrors()
	{
		ScaledCurve curve = new ScaledCurve(AnimationCurve.Linear(0, 0, 1, 1), 0.5f, 4f);
		Assert.Equal(1f, curve.Evaluate(0.5f), 4);
		Assert.Equal(4f, curve.Evaluate(3f), 4);
		// These pairs fit input × 0.5 and output × 4 on the clamped curve: 0.5 → 0.25 × 4 = 1, 3 →
		// 1 × 4 = 4; mirrored −1 → −(0.5 × 4) = −2.
		Assert.Equal(-2f, curve.EvaluateMirrored(-1f), 4);
		Assert.Equal(2f, curve.EvaluateMirrored(1f), 4);
		// A default ScaledCurve evaluates to 1.
		Assert.Equal(1f, new ScaledCurve().Evaluate(0.3f));
	}

	[Fact]
	public void DampedValuesApproachTheTargetAndReset()
	{
		Scene(() => { });
		FloatDamp f = new FloatDamp(0.1f, 0f);
		// The first frame moves part of the way toward 10, not all of it.
		Assert.InRange(f.Update(10f, frame_), 0.1f, 5f);
		for (int i = 0; i < 30; ++i) f.Update(10f, frame_);
		Assert.Equal(10f, f.Value, 1);
		f.Reset(3f);
		// Reset also clears the damping velocity.
		Assert.Equal(0f, f.DampVel);
		// the angle takes the short way round; the vector damps each axis on the frame's time
		FloatAngleDamp a = new FloatAngleDamp { damp_t_ = 0.05f };
		a.Reset(350f);
		Vector3Damp v = new Vector3Damp { damp_t_ = 0.05f };
		for (int i = 0; i < 30; ++i)
		{
			a.Update(10f);
			v.Update(new Vector3(1, -2, 3));
		}
		// From 350 toward 10 the angle goes up through 360, ending at 370 rather than 10.
		Assert.Equal(370f, a.Value, 1);
		Assert.Equal(-2f, v.Value.y, 2);
	}

	[Fact]
	public void ArrayUtilWrapsClampsInsertsRemoves()
	{
		// The second argument is the highest index: with wrap, 4 → 0 and −1 → 3; without, both
		// clamp to 3 and 0.
		Assert.Equal(new[] { 0, 3, 2, 3, 0 }, new[] { ArrayUtil.clampIndex(4, 3, true), ArrayUtil.clampIndex(-1, 3, true), ArrayUtil.clampIndex(2, 3, true), ArrayUtil.clampIndex(4, 3, false), ArrayUtil.clampIndex(-1, 3, false) });
		// clampLength clamps to 0..length − 1.
		Assert.Equal(new[] { 3, 0 }, new[] { ArrayUtil.clampLength(4, 4), ArrayUtil.clampLength(-2, 4) });
		int[] ints = { 10, 20, 30 };
		int a, b, c, d;
		ArrayUtil.Get2ItemsAtIndex(ref ints, 2, out a, out b, true);
		ArrayUtil.Get2ItemsAtIndex(ref ints, 2, out c, out d);
		// The second item after index 2 wraps to 10, or stays 30 without wrap.
		Assert.Equal(new[] { 30, 10, 30, 30 }, new[] { a, b, c, d });

		string[] s = null;
		Assert.True(ArrayUtil.ArrayAdd(ref s, "a"));
		Assert.False(ArrayUtil.ArrayAdd(ref s, "a"));
		ArrayUtil.ArrayAdd(ref s, "c", false);
		ArrayUtil.ArrayInsert(ref s, "b", 1);
		ArrayUtil.ArrayInsert(ref s, "c", 0);
		// A duplicate is neither added nor inserted, so "c" at 0 changes nothing.
		Assert.Equal(new[] { "a", "b", "c" }, s);
		string d0, d1, d2, d3;
		ArrayUtil.Get4ItemsAtIndexClass(ref s, 0, out d0, out d1, out d2, out d3, true);
		// Four items around index 0 with wrap: previous (c), current, next two.
		Assert.Equal(new[] { "c", "a", "b", "c" }, new[] { d0, d1, d2, d3 });

		GameObject x = new GameObject("x"), y = new GameObject("y");
		GameObject[] gos = { x, y };
		ArrayUtil.ArrayRemove(ref gos, x);
		Assert.Equal(new[] { y }, gos);
		ArrayUtil.ArrayRemove(ref gos, y);
		// Removing the last element leaves null; removing from null keeps null.
		Assert.Null(gos);
		ArrayUtil.ArrayRemove(ref gos, y);
		Assert.Null(gos);
	}

	[Fact]
	public void CubicSplinesSampleTheirFourPointsInConnectionsAreFoundAndFactorsClampWhenAsked()
	{
		SimpleSpline a = null, b = null;
		Scene(() =>
		{
			a = Build.Add<SimpleSpline>("A", null);
			a.spline_type_ = SplineType.Cubic;
			for (int i = 0; i < 4; ++i)
			{
				Build.Obj("cp_" + i, a.transform).AddComponent<SplinePoint>().transform.position = new Vector3(i, i == 3 ? 5 : 0, 0);
			}
			b = Build.Add<SimpleSpline>("B", null);
			Build.Obj("cp_0", b.transform).AddComponent<SplinePoint>();
		});
		SplinePoint[] p = a.spline_points_;
		// With only the last point raised to 5, Catmull-Rom between the middle points at 0.5 gives
		// 0.5 × (−5 × 0.25 + 5 × 0.125) = −0.3125.
		Assert.Equal(-0.3125f, SimpleSpline.GetSample(0.5f, p[0], p[1], p[2], p[3]).y, 4);
		// b follows a and leads nowhere
		a.addOutConnection(b, true);
		Assert.Equal(0, b.getInConectionIndex(a));

		// 3 between 0 and 2 is 1 when clamped and 1.5 when not.
		Assert.Equal(new[] { 1f, 1.5f }, new[] { FloatUtil.getFactorBetween(3f, 0f, 2f), FloatUtil.getFactorBetween(3f, 0f, 2f, false) });
	}

	[Fact]
	public void ARecorderPausedResumesWhereItWasAndAnotherModeStartsOver()
	{
		ReplacementSampleSkiRecorder recorder = new ReplacementSampleSkiRecorder();
		recorder.setStatePlay();
		recorder.elapsed_time_ = 2f;
		recorder.buffer_itt_ = 5;
		recorder.setStatePause();
		recorder.setStatePlay();
		// Pausing and playing again keeps the time and the buffer position.
		Assert.Equal(new[] { 2f, 5f }, new[] { recorder.elapsed_time_, recorder.buffer_itt_ });
		recorder.setStatePause();
		recorder.setStateRecord();
		// Switching to record starts both at zero.
		Assert.Equal(new[] { 0f, 0f }, new[] { recorder.elapsed_time_, recorder.buffer_itt_ });
	}
}
