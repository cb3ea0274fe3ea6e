/*
 * Plays a ski race through the host's scene with scripted clicks, touches and frame waits, then
 * checks the scoring classes directly. toIntro and startRace bring every race test to a known
 * point: the route intro, or the first Watch state of a run on the easy route. The two until
 * overloads do the waiting: one steps frames until a condition holds and keeps answering the
 * blocking trick tutorial, the other waits for a named object to become active. Tests read live
 * state through the Race and Skier properties and through Player.Find. The last two tests build
 * RaceProgress and FeatureDesc by hand and work the scoring and trick-window numbers out exactly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The race jobs (issue 8) as a user runs them through the host's scene, then the scoring rules they rest on.
public class RaceTests
{
	/// <summary>
	/// Re-read on every access, so after a restart or a second race the tests see whatever
	/// SkiRaceGameScene.Instance is at that moment, not a cached scene.
	/// </summary>
	static SkiRaceGameScene Race { get { return SkiRaceGameScene.Instance; } }
	static SkiController Skier { get { return Race.ski_controller_; } }
	/// <summary>
	/// Ordered as the route flags in features_[0].choice_enabled_transforms_ and as
	/// chosen_fixed_path_, so RouteEasy is index 2, which the forced tutorial run asserts.
	/// </summary>
	static readonly string[] routes_ = { "RouteHard", "RouteMedium", "RouteEasy" };
	/// <summary>
	/// Indexed by the momentum level cast to int, to name the HUD's "&lt;level&gt;Back" object.
	/// </summary>
	static readonly string[] levels_ = { "Hot", "Cool", "Yours" };

	// boots on a fresh data folder, picks a nation and goes from the rider setup into the race's intro
	static void toIntro()
	{
		Game.Start();
		// Each "wait 1" gives a screen change a second of frames before the next click.
		foreach (string command in new[] { "click AT", "click NationConfirm", "wait 1", "click Play", "wait 1", "click Race", "wait 1" })
		{
			Player.Execute(command);
		}
	}

	/// <summary>
	/// Closes the intro tutorial, picks the easy route and returns once the race's Watch object is
	/// first active, so every caller starts riding on section 2.
	/// </summary>
	static void startRace()
	{
		toIntro();
		Player.Execute("click IntroTutorialOk");
		Player.Execute("click RouteEasy");
		until("Watch");
	}

	// runs frames until done (at most 200 s); the first race's blocking trick tutorial is answered with the first trick
	static bool until(Func<bool> done)
	{
		// Looked up once, before the loop, so every frame checks the same tutorial box.
		TutorialBox tutorial = Race.GetComponentInChildren<TrickControlBar>(false).trick_tutorial_;
		for (int frame = 0; frame < 6000; ++frame)
		{
			if (done())
			{
				return true;
			}
			// done() is tested before this, so a condition that already holds returns without
			// clicking a trick.
			if (tutorial.gameObject.activeInHierarchy && tutorial.blocking_tutorial_)
			{
				clickTrick(1);
			}
			// One step per pass; the 6000-pass bound keeps a stuck race from hanging the test.
			Player.Wait(0);
		}
		return false;
	}

	// until the race's object of that name shows
	static void until(string name)
	{
		// The true flag includes inactive objects, so the target can be found before it shows; the
		// first exact name match is used.
		Transform found = Array.Find(Race.gameObject.GetComponentsInChildren<Transform>(true), t => t.name == name);
		// The name is the assertion's message, so a timeout reports which object never appeared.
		Assert.True(until(() => found.gameObject.activeInHierarchy), name);
	}

	// the trick bar clones its buttons, all named alike: a button is told by its slot (TrickSlot1..5)
	static void clickTrick(int slot)
	{
		// Asserting first makes a missing slot fail at the lookup rather than later, at an
		// unrelated check.
		Assert.NotNull(Player.Find("TrickSlot" + slot + "/TrickButton(Clone)"));
		Player.Execute("click TrickSlot" + slot + "/TrickButton(Clone)");
	}

	static string text(string name)
	{
		return Player.Find(name).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Rounds factor × 100: 0.874 gives "87%", while 0.004 rounds to 0 and, like any factor at or
	/// below zero, gives the localized MISS.
	/// </summary>
	static string evaluationText(float evaluation)
	{
		int points = Mathf.RoundToInt(evaluation * 100);
		return points > 0 ? points + "%" : Localization.Localize("MISS");
	}

	static TrickControlBar Tricks { get { return Game.Find<TrickControlBar>("Tricks"); } }

	/// <summary>
	/// The first line of the player's show dump that starts with the given path, or null when no
	/// line does.
	/// </summary>
	static string shown(string line)
	{
		return Player.Show().Find(l => l.StartsWith(line));
	}

	// a first race's brake tutorial takes the input until a touch
	static void touch()
	{
		Player.Execute("touch down");
		Player.Execute("touch up");
	}

	//---------------------------------------------------------------------
	[Fact]
	public void IntroResetsTheSkierShowsLockedRoutesAndTheTutorialAndARouteStartsTheRun()
	{
		toIntro();
		SkiIntroState intro = Game.Find<SkiIntroState>("Intro");
		// The intro puts the skier on the start spline, at its first point.
		Assert.Same(intro.start_spline_, Skier.Follower.target_spline_);
		Assert.Equal(intro.start_spline_.FirstPoint.getPos(), Skier.transform.position);
		bool[] open = Race.features_[0].choice_enabled_transforms_;
		for (int i = 0; i < routes_.Length; ++i)
		{
			// A closed route shows a "<route>Locked" object and an open one does not.
			Assert.Equal(!open[i], Player.Find(routes_[i] + "Locked") != null);
		}

		// a first race shows the tutorial, which takes the input until it is closed
		int route = Array.IndexOf(open, true);
		// route is the first open route; clicking it while the intro tutorial is up only opens the
		// tutorial, so no path is chosen yet (-1).
		Player.Execute("click " + routes_[route]);
		Assert.NotNull(Player.Find("IntroTutorial"));
		Assert.Equal(-1, Race.chosen_fixed_path_);
		Player.Execute("click IntroTutorialOk");
		int locked = Array.IndexOf(open, false);
		// When every route is open, IndexOf gives -1 and the locked-route check is skipped; a
		// click on a locked route keeps the intro up.
		if (locked >= 0)
		{
			Player.Execute("click " + routes_[locked]);
			Assert.NotNull(Player.Find("Intro"));
		}
		Player.Execute("click " + routes_[route]);
		Player.Wait(0);
		// The chosen path index is the route's index in routes_.
		Assert.Equal(route, Race.chosen_fixed_path_);
		Assert.NotNull(Player.Find("Playing"));

		// after a race, the rider setup's tutorial forces it again, on the easy route, without the route choice
		PlayerPrefs.SetInt("tutorial_complete", 1);
		// Restarts from the pause menu back to the rider setup, whose Tutorial button is then
		// clicked.
		until("Pause");
		Player.Execute("click Pause");
		Player.Execute("click PauseRestart");
		Player.Execute("wait 1");
		Player.Execute("click Tutorial");
		until("Playing");
		// 2 is RouteEasy's index: the forced tutorial run picks the easy route with no route
		// click.
		Assert.Equal(2, Race.chosen_fixed_path_);
		Assert.True(Race.tutorial_enabled_);
	}

	[Fact]
	public void TheSkierRidesAtItsMomentumsSpeedTakesTheChosenPathAndRecordsEachFeature()
	{
		startRace();
		until("SpeedControl");
		Vector3 before = Skier.transform.position;
		Player.Wait(0.5f);
		// The run moves the skier forward along +z.
		Assert.True(Skier.transform.position.z > before.z);
		// an up-factor parameter with no override transform leaves the frame running
		Transform model = Skier.override_transform_;
		Skier.up_factor_param = Skier.balance_peram_;
		Skier.override_transform_ = null;
		// Game.Log captures the log of the frames run inside it; any exception text there fails
		// the check.
		Assert.DoesNotContain("Exception", Game.Log(() => Player.Wait(0.1f)));
		// Both fields are restored, so the rest of the test rides with the scene's own setup.
		Skier.up_factor_param = null;
		Skier.override_transform_ = model;
		SpeedMomentumSetting setting = Skier.momentum_speed_settings_[(int)Skier.current_momentum_level_];
		// The follower's speed is the rider range of the setting for the current momentum level,
		// sampled at the current speed factor (to 4 places).
		Assert.Equal(setting.rider_range_.getAtFactor(Skier.getCurrentSpeedFactor()), Skier.Follower.speed_, 4);
		ReplacementSampleSkiRecorder first = Race.race_pregress_.getFeature(0).replay_data_;
		// Feature 0's recorder records while the first feature is ridden and goes idle by the
		// race's end.
		Assert.True(first.IsStateRecord);

		until("RaceEnd");
		Assert.True(first.IsStateIdle);
		for (int feature = 1; feature <= 6; ++feature)
		{
			// getFeature is zero-based while feature ids run from 1, hence feature - 1.
			Assert.NotNull(Race.race_pregress_.getFeature(feature - 1).replay_data_);
			foreach (RaceProgressEntry entry in Race.race_pregress_.getAllEntriesForFeatureID(feature))
			{
				// Each entry's replay spline is the easy variant ("F<id>_Easy_"), on section 2,
				// the easy route's index.
				Assert.StartsWith("F" + feature + "_Easy_", entry.replay_spline_.name);
				Assert.Equal(2, entry.section_id_);
			}
		}
	}

	[Fact]
	public void TheTrickBarOffersTheFeaturesTricksForSectionAndMomentumAndAClickSelects()
	{
		startRace();
		until("SpeedControl");
		// Section 2 and false select the easy route's ground list for the current momentum; the
		// rail test passes true for the rail list.
		SkiTrickDesc[] offered = Skier.getCurrentFeature().getTrickList(2, Skier.current_momentum_level_, false).trick_list_;
		for (int slot = 1; slot <= 5; ++slot)
		{
			Transform button = Player.Find("TrickSlot" + slot).transform;
			// A slot counts as shown only if it has a cloned button and that button is active;
			// slots fill in order, so slot n shows exactly when the list has at least n tricks.
			bool shown = button.childCount > 0 && button.GetChild(0).gameObject.activeSelf;
			Assert.Equal(slot <= offered.Length, shown);
			if (shown)
			{
				Assert.Equal(offered[slot - 1].TrickName, button.GetChild(0).GetComponentInChildren<UILabel>().text);
			}
		}
		Assert.Contains(Tricks.getCurrentTrick(), offered);

		// The touch closes the first race's brake tutorial so the click reaches the trick bar.
		touch();
		clickTrick(3);
		// Slot 3 is the third offered trick, offered[2].
		Assert.Same(offered[2], Tricks.getCurrentTrick());
		Player.Wait(1);
		Assert.Equal(offered[2].TrickName, text("TrickText"));

		// a button without a scale tween still fades in; a skier without a switch parameter still takes a trick
		TrickButtonWrapper wrapper = Player.Find("TrickSlot1/TrickButton(Clone)").GetComponent<TrickButtonWrapper>();
		UnityEngine.Object.DestroyImmediate(wrapper.GetComponent<TweenScale>());
		wrapper.setTrick(0, wrapper.transform.parent, offered[0]);
		// With the TweenScale gone, setTrick for index 0 still sets the TweenAlpha delay to 0.15.
		Assert.Equal(0.15f, wrapper.GetComponent<TweenAlpha>().delay, 4);
		Skier.switch_param_ = null;
		Skier.setTrick(offered[0], 0, 0f);
		// With switch_param_ null, setTrick still stores the trick.
		Assert.Same(offered[0], Skier.getTrick());
	}

	[Fact]
	public void HoldingATouchBrakesInSlowMotionAndTheTakeOffIsEvaluatedAgainstTheTricksWindow()
	{
		startRace();
		until("SpeedControl");
		Assert.Equal(Race.starting_momentum_, Skier.momentum_factor_);
		touch();
		clickTrick(1);
		SkiTrickDesc trick = Tricks.getCurrentTrick();
		Player.Wait(1);
		float speed = Skier.getCurrentSpeedFactor();
		// After a second without braking the speed factor is above the window's centre, which is
		// why the loop below brakes.
		Assert.True(speed > trick.speed_range_.getCenter());
		// show gives the bar's fill and the trick's window in the bar's units
		Assert.Equal(string.Format("SpeedBar/Speed/SpeedFill: [speed_fill] at 0 width {0:0.##}", 400f * speed), shown("SpeedBar/Speed/SpeedFill"));
		// A window centred at 0.5 with range 0.3 would read "at 200 width 120".
		Assert.Equal(string.Format("Speed/TrickTarget/TargetWindow: [target_window] at {0:0.##} width {1:0.##}", 400f * trick.speed_range_.getCenter(), 400f * trick.speed_range_.getRange()), shown("Speed/TrickTarget/TargetWindow"));
		// a held touch goes on along the brake's slow-motion curve
		SkiSpeedControlState brake = Game.Find<SkiSpeedControlState>("SpeedControl");
		ScaledCurve slomo = brake.slomo_effect;
		// A curve from 1 down to 0.4 makes the slow-motion factor drop clearly over 0.2 s of
		// holding; the scene's own curve is put back afterwards.
		brake.slomo_effect = new ScaledCurve(AnimationCurve.Linear(0, 1, 1, 0.4f), 1, 1);
		Player.Execute("touch down");
		Player.Wait(0.1f);
		float held = brake.GetComponent<Slowmo>().ConstTimeFac;
		Player.Wait(0.2f);
		Assert.True(brake.GetComponent<Slowmo>().ConstTimeFac < held - 0.05f);
		brake.slomo_effect = slomo;
		// The touch is still held here, so time still runs slow and the speed has dropped.
		Assert.True(Time.timeScale < 1f);
		Assert.True(Skier.getCurrentSpeedFactor() < speed);

		// brake while above the window's centre, up to the take-off
		Assert.True(until(() =>
		{
			// Holds the touch while above the centre and releases at or below it, sending a
			// command only when the wanted state differs from Input.touchCount.
			bool above = Skier.getCurrentSpeedFactor() > trick.speed_range_.getCenter();
			if (above != (Input.touchCount > 0))
			{
				Player.Execute(above ? "touch down" : "touch up");
			}
			return Player.Find("Watch") != null;
		}));
		// Time scale is back to 1 once the take-off is reached.
		Assert.Equal(1f, Time.timeScale);
		RaceProgressEntry entry = Race.race_pregress_.getLastEntry();
		Assert.Same(trick, entry.trick_desc_);
		// This braking keeps the take-off inside the window, scored between 0.5 and 0.97.
		Assert.InRange(entry.evaluation_factor_, 0.5f, 0.97f);
		Assert.Equal(evaluationText(entry.evaluation_factor_), text("TrickText"));
		// the approach of a rail is the first part of a two-part trick: the momentum stays
		Assert.Equal(Race.starting_momentum_, Skier.momentum_factor_);
	}

	[Fact]
	public void OnTheRailTheButtonsMoveTheBalanceAndItsEvaluationScoresTheRailTrick()
	{
		startRace();
		until("Rail");
		// true selects the rail list of the same section and momentum.
		Assert.Contains(Tricks.getCurrentTrick(), Skier.getCurrentFeature().getTrickList(2, Skier.current_momentum_level_, true).trick_list_);
		RailControllState rail = Game.Find<RailControllState>("Rail");
		float balance = rail.balance_movement_.Value;
		Player.Execute("press RailRight");
		Player.Wait(0.5f);
		Player.Execute("release RailRight");
		// Holding RailRight for half a second raises the balance value.
		Assert.True(rail.balance_movement_.Value > balance);

		float momentum = Skier.momentum_factor_;
		float evaluation = 0f;
		Assert.True(until(() =>
		{
			if (Player.Find("Rail"))
			{
				// Sampled each frame while the Rail object exists, so the last value is the one
				// from the rail's final frame, which the entry must match to 5 places.
				evaluation = rail.getBalanceControlEvaluation();
			}
			return Player.Find("Watch") != null;
		}));
		RaceProgressEntry entry = Race.race_pregress_.getLastEntry();
		Assert.True(entry.mod_time_ > 0f);
		Assert.Equal(evaluation, entry.evaluation_factor_, 5);
		Assert.Equal(evaluationText(evaluation), text("TrickText"));
		// flawless raises the momentum, a miss drops it, else it stays
		float expected = evaluation > 0.8f ? Mathf.Clamp01(2 * momentum + 0.6f) : evaluation <= 0f ? 0f : momentum;
		Assert.Equal(expected, Skier.momentum_factor_);
		Assert.NotNull(Player.Find(levels_[(int)Skier.getCurrentFeature().getLevelFromFactor(expected)] + "Back"));
	}

	// the jump of a feature (4, 5): press Grab as it leaves the kicker, release once the grab reaches held or at the landing
	static RaceProgressEntry jump(int feature, float held)
	{
		// The entry is taken as soon as the skier is airborne on that feature, so it is the
		// kicker's take-off entry, which the grab then updates.
		Assert.True(until(() => Skier.SkiEffectsCont.current_effects_state_ == SkiEffects.EffectState.AIR && Skier.getCurrentFeature().feature_id_ == feature));
		RaceProgressEntry entry = Race.race_pregress_.getLastEntry();
		Player.Execute("press Grab");
		Assert.True(until(() => Skier.grab_factor_ >= held || Skier.SkiEffectsCont.current_effects_state_ != SkiEffects.EffectState.AIR));
		// Fails if the landing came first: the grab must be released in the air.
		Assert.Equal(SkiEffects.EffectState.AIR, Skier.SkiEffectsCont.current_effects_state_);
		Player.Execute("release Grab");
		// Waits for the path choice so the next jump call starts from the following feature.
		Assert.True(until(() => Player.Find("PathChoice") != null));
		return entry;
	}

	[Fact]
	public void AGrabHeldInTheAirCountsForTheJumpsExecutionWhenItReachesTheFullGrab()
	{
		startRace();
		RaceProgressEntry full = jump(4, 0.9f);
		Assert.True(full.grab_atempted_ && full.hit_grab_);
		// A full grab adds 1 to execution: evaluation 0.7 gives 1.7.
		Assert.Equal(full.evaluation_factor_ + 1f, full.getExecution());
		RaceProgressEntry half = jump(5, 0.4f);
		Assert.True(half.grab_atempted_);
		Assert.False(half.hit_grab_);
		// A grab released short of full subtracts its grab_error_ from the evaluation instead.
		Assert.Equal(half.evaluation_factor_ - half.grab_error_, half.getExecution());
	}

	[Fact]
	public void AFirstRaceShowsEachTutorialWhereTheCodeDoesAndEachRailStartsInSlowMotion()
	{
		startRace();
		Dictionary<string, string> seen = new Dictionary<string, string>();
		string late = string.Empty;
		List<float> rails = new List<float>(); // the lowest time scale of each rail ride
		bool on_rail = false;
		int level = -1; // the HUD's momentum level as feature 2's rail starts: its tutorial's flawless ride changes it but from Yours
		HotCoolYoursWrapper momentum = Game.Find<HotCoolYoursWrapper>("Momentum");
		// Each frame records the feature and state where each tutorial box first shows, notes a
		// trick tutorial shown during Watch, and tracks each rail ride's lowest time scale.
		Assert.True(until(() =>
		{
			ExclusiveChild playing = Game.Find<ExclusiveChild>("Playing");
			if (playing == null)
			{
				return true; // the race is over
			}
			string state = playing.CurrentTransform.name;
			foreach (TutorialBox box in Race.gameObject.GetComponentsInChildren<TutorialBox>(false))
			{
				if (!seen.ContainsKey(box.name))
				{
					// Only the first sighting is kept, so a box that stays open several frames is
					// logged once.
					seen[box.name] = Skier.getCurrentFeature().feature_id_ + " " + state;
				}
				late += box.name == "TrickTutorial" && state == "Watch" ? "trick tutorial after the take-off " : string.Empty;
			}
			if (state == "Rail" && !on_rail)
			{
				rails.Add(1f);
				// Taken as the second rail ride starts, which is the one on feature 2.
				level = rails.Count == 2 ? momentum.current_lvl_ : level;
			}
			on_rail = state == "Rail";
			if (on_rail)
			{
				rails[rails.Count - 1] = Mathf.Min(rails[rails.Count - 1], Time.timeScale);
			}
			return false;
		}));
		Dictionary<string, string> expected = new Dictionary<string, string> { { "BrakeTutorial", "1 SpeedControl" }, { "BalanceTutorial", "1 Rail" },
			{ "TrickTutorial", "4 SpeedControl" }, { "FinalTutorial", "6 Watch" } };
		// The momentum tutorial is expected only when that level is not HIGH.
		if (level != (int)SectionedMomentumLevel.HIGH)
		{
			expected["MomentumTutorial"] = "2 Watch";
		}
		Assert.Equal(expected, seen);
		Assert.Equal(string.Empty, late);
		Assert.Equal(3, rails.Count);
		// Each rail's lowest time scale equals the slow-motion curve's value at 0 (to 2 places),
		// the start of the curve.
		Assert.All(rails, scale => Assert.Equal(Race.features_[0].slowmo_curve_e.Evaluate(0f), scale, 2));
	}

	[Fact]
	public void AfterTheSixthFeatureTheRaceEndsIsScoredAndUploadedAndTheReplayFollows()
	{
		startRace();
		until("RaceEnd");
		// Finishing the race marks the tutorial complete.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete"));
		List<RaceProgressEntry> entries = Race.race_pregress_.getListOfEntriesForFeatureID(1, 2, 3, 4, 5, 6);
		Assert.Equal(9, entries.Count); // each rail logs its approach and its rail, each kicker its take-off
		float sum = 0f;
		foreach (RaceProgressEntry entry in entries)
		{
			sum += entry.getDificulty() + entry.getExecution() + entry.getVariation();
		}
		float score = Race.race_pregress_.uploaded_score_;
		// score = 1000 × mean(d + e + v) over the entries: 9 entries summing 18 give 2000.
		Assert.Equal(1000f * sum / entries.Count, score, 2);
		// The upload is the score × 1000 cut to int: 2000.456 gives 2000456.
		Assert.Equal((long)(int)(score * 1000f), Leaderboard.Instance.com_mgr_.GlobalUpload.UploadedScore.scoreValue);
		Player.Wait(4.5f);
		// RaceEnd is still up 4.5 s after it appears; a second later the replay has begun.
		Assert.NotNull(Player.Find("RaceEnd"));
		Player.Wait(1);
		Assert.NotNull(Player.Find("Replaying"));
	}

	[Fact]
	public void TheReplayShowsEachFeatureFromItsRecordingWithItsCardsAndSkipGoesToTheResults()
	{
		startRace();
		until("Replaying");
		for (int feature = 1; feature <= 2; ++feature)
		{
			ReplacementSampleSkiRecorder recording = Race.race_pregress_.getFeature(feature - 1).replay_data_;
			Assert.True(until(() => recording.IsStatePlay));
			// During replay the skier follows the spline stored in the recording's current sample
			// header.
			Assert.Same(recording.sample_header_.current_.Spline, Skier.Follower.target_spline_);
			float d, e, v;
			Race.race_pregress_.getFeatureGradeValues(out d, out e, out v, feature);
			// The replay card shows each grade × 10 rounded: 0.63 shows "6".
			Assert.Equal(Mathf.RoundToInt(d * 10).ToString(), text("ReplayDifficultyValue"));
			Assert.Equal(Mathf.RoundToInt(e * 10).ToString(), text("ReplayExecutionValue"));
			Assert.Equal(Mathf.RoundToInt(v * 10).ToString(), text("ReplayVariationValue"));
		}
		// Skip leaves the replay for the results straight away.
		Player.Execute("click Skip");
		Player.Wait(0);
		Assert.NotNull(Player.Find("Results"));
	}

	[Fact]
	public void ResultsShowTheRacesScoreRestartAwardsAndGoesToTheMenuReplayRepeatsAndASecondRaceRuns()
	{
		startRace();
		until("Replaying");
		Player.Execute("click Skip");
		RaceProgress progress = Race.race_pregress_;
		float d, e, v;
		progress.getFeatureGradeValues(out d, out e, out v, 1, 2, 3, 4, 5, 6);
		// Total is the overall leaderboard score rounded and formatted, followed by " points".
		Assert.Equal(UIUtil.GetFormattedNumber(Mathf.RoundToInt(progress.getOverallLBScore())) + " points", text("Total"));
		// The nick is shown cut to 12 characters; the flag sprite is the selected country id.
		Assert.Equal(UIUtil.TruncateString(Leaderboard.Instance.GetUserNick(), 12), text("Nick"));
		Assert.Equal(Leaderboard.Instance.SelectedCountryId, Game.Find<UISprite>("Flag").spriteName);
		Assert.Equal(Mathf.RoundToInt(d * 10).ToString(), text("DifficultyValue"));
		Assert.Equal(Mathf.RoundToInt(e * 10).ToString(), text("ExecutionValue"));
		Assert.Equal(Mathf.RoundToInt(v * 10).ToString(), text("VariationValue"));

		Player.Execute("click Replay");
		Assert.NotNull(Player.Find("Replaying"));
		Player.Execute("click Skip");
		Assert.NotNull(Player.Find("Results"));
		Player.Execute("click Restart");
		Player.Wait(0);
		// Restart leaves the race scene for the rider setup.
		Assert.Null(Player.Find("RaceScene"));
		Assert.NotNull(Player.Find("RiderSetup"));
		// All9Execution is completed exactly when the mean execution × 10 is at least 9.
		Assert.Equal(e * 10f >= 9f, QuavitecMain.Instance.achivements_[(int)AchievementIDs.All9Execution].Completed);
		// AllFeatures is completed exactly when every logged entry scored above zero.
		Assert.Equal(progress.getListOfEntriesForFeatureID(1, 2, 3, 4, 5, 6).TrueForAll(entry => entry.evaluation_factor_ > 0f), QuavitecMain.Instance.achivements_[(int)AchievementIDs.AllFeatures].Completed);

		// a second race: no tutorial now, a fresh progress
		Player.Execute("click Race");
		// A second race shows no intro tutorial, and a route click starts it straight away.
		Assert.Null(Player.Find("IntroTutorial"));
		Player.Execute("click RouteEasy");
		until("RaceEnd");
		// A new race gets a new progress object that again logs 9 entries.
		Assert.NotSame(progress, Race.race_pregress_);
		Assert.Equal(9, Race.race_pregress_.getListOfEntriesForFeatureID(1, 2, 3, 4, 5, 6).Count);
	}

	[Fact]
	public void TheResultsRankingGivesTheUploadsRanksAndTheFriendsAroundThePlayerAndLeavesToTheMenu()
	{
		Game.Start();
		// Scores are stored × 1000 and shown divided: 8000000 shows as 8000 and 1000 as 1.
		LeaderboardTests.Other("Bob", 9000000, LeaderboardTests.at_);
		LeaderboardTests.Other("Carol", 8000000, LeaderboardTests.de_);
		LeaderboardTests.Other("Dave", 7000000, LeaderboardTests.de_);
		LeaderboardTests.Other("Eve", 1000, LeaderboardTests.de_);
		// This path clicks MessageOk and opens the ranking tab before racing, unlike toIntro.
		foreach (string command in new[] { "click AT", "click NationConfirm", "wait 1", "click Play", "wait 1", "click MessageOk", "wait 1",
			"click RankingTab", "wait 0.5", "click Race", "wait 1", "click IntroTutorialOk", "click RouteEasy" })
		{
			Player.Execute(command);
		}
		until("Replaying");
		Player.Execute("click Skip");
		Player.Wait(1.5f);
		Player.Execute("click ShowRanking");
		// Showing the ranking hides the score panel.
		Assert.Null(Player.Find("ResultsScore"));
		Assert.Equal("4th", text("GlobalRank"));
		Assert.Equal("2nd", text("CountryRank"));
		Assert.Equal(new[] { "2nd Carol " + UIUtil.GetFormattedNumber(8000) + " DE", "3rd Dave " + UIUtil.GetFormattedNumber(7000) + " DE", "4th Eve 1 DE" }, Array.ConvertAll(Player.Find("ResultsRanking").GetComponentsInChildren<RankingEntry>(false),
			row => row.label1_.text + " " + row.label2_.text + " " + row.label3_.text + " " + row.flag_.spriteName));

		Player.Execute("click RankingDone");
		Player.Wait(0);
		Assert.Null(Player.Find("RaceScene"));
		Assert.NotNull(Player.Find("RiderSetup"));
	}

	[Fact]
	public void PauseStopsTimeResumeContinuesAndRestartGoesBackToTheIntroAndTheMenu()
	{
		startRace();
		until("Pause");
		Player.Execute("click Pause");
		Assert.NotNull(Player.Find("Paused"));
		Vector3 at = Skier.transform.position;
		Player.Wait(1);
		// While paused time is stopped, so the skier does not move.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(at, Skier.transform.position);
		Player.Execute("click Resume");
		Player.Wait(0.5f);
		Assert.Null(Player.Find("Paused"));
		Assert.Equal(1f, Time.timeScale);
		Assert.NotEqual(at, Skier.transform.position);

		Player.Execute("click Pause");
		Player.Execute("click PauseRestart");
		Player.Wait(0);
		// Restarting from pause puts time back to 1 and the scene controller back to Intro.
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Player.Find("RaceScene"));
		Assert.NotNull(Player.Find("RiderSetup"));
		Assert.Equal("Intro", Race.SceneController.CurrentTransform.name);
	}

	//---------------------------------------------------------------------
	[Fact]
	public void RaceProgressAveragesDifficultyExecutionAndVariationAndWeighsThemIntoTheScore()
	{
		Game.Start();
		SkiTrickDesc cork = ScriptableObject.CreateInstance<SkiTrickDesc>();
		SkiTrickDesc misty = ScriptableObject.CreateInstance<SkiTrickDesc>();
		cork.dificulty_rating_ = 0.8f;
		misty.dificulty_rating_ = 0.4f;
		RaceProgress progress = new RaceProgress();
		// Arguments used here: feature id, trick, evaluation; the rest are left empty.
		progress.addEvent(1, misty, 0.5f, null, null, 0);
		progress.addEvent(1, cork, 0.9f, null, null, 0);
		progress.getLastEntry().mod_time_ = 2f; // ridden on a rail: a success
		progress.addEvent(2, misty, 0f, null, null, 0); // a miss counts but for its execution
		progress.addEvent(4, misty, 0.6f, null, null, 0);
		// Variation is worked out here, over all entries, so it must run before any getVariation.
		progress.processVariation();

		// misty was done three times off rails: 1 - (3 - 1) / variation_count_ (4)
		RaceProgressEntry[] first = progress.getAllEntriesForFeatureID(1);
		Assert.Equal(0.5f, first[0].getVariation());
		// cork was done once and on a rail, so its variation is 1.
		Assert.Equal(1f, first[1].getVariation());
		// A miss scores 0 for difficulty and variation.
		Assert.Equal(0f, progress.getAllEntriesForFeatureID(2)[0].getDificulty());
		Assert.Equal(0f, progress.getAllEntriesForFeatureID(2)[0].getVariation());
		// An entry's score is 1000 × (difficulty 0.8 + execution 0.9 + variation 1) = 2700.
		Assert.Equal(1000f * 0.8f + 1000f * 0.9f + 1000f * 1f, first[1].getScore(), 2);

		float d, e, v;
		progress.getFeatureGradeValues(out d, out e, out v, 1);
		// Means over feature 1's two entries: d (0.4 + 0.8) / 2, e (0.5 + 0.9) / 2, v (0.5 + 1) /
		// 2.
		Assert.Equal(0.6f, d, 4);
		Assert.Equal(0.7f, e, 4);
		Assert.Equal(0.75f, v, 4);
		// features that logged nothing (3, 5, 6) count for nothing
		progress.getFeatureGradeValues(out d, out e, out v, 1, 2, 3, 4, 5, 6);
		// Divided by 4 entries: the miss adds 0 to each sum but still counts in the divisor.
		Assert.Equal((0.4f + 0.8f + 0.4f) / 4, d, 4);
		Assert.Equal((0.5f + 0.9f + 0.6f) / 4, e, 4);
		Assert.Equal((0.5f + 1f + 0.5f) / 4, v, 4);
		// With separated scoring the overall score is 1000 × (d + e + v).
		Assert.Equal(1000f * (d + e + v), progress.getOverallLBScore(), 2);

		Race.use_seperated_scoring_ = false;
		// Without it the overall score is the product 1000d × 1000e × 1000v.
		Assert.Equal(1f, progress.getOverallLBScore() / (1000f * d * 1000f * e * 1000f * v), 4);
	}

	[Fact]
	public void FeatureDescSortsMomentumIntoLevelsPicksListsAndNarrowsHarderTricksWindows()
	{
		FeatureDesc feature = ScriptableObject.CreateInstance<FeatureDesc>();
		// Levels by momentum factor: up to 0.55 LOW, 0.56 to 0.77 MED, from 0.78 HIGH.
		Assert.Equal(SectionedMomentumLevel.LOW, feature.getLevelFromFactor(0.55f));
		Assert.Equal(SectionedMomentumLevel.MED, feature.getLevelFromFactor(0.56f));
		Assert.Equal(SectionedMomentumLevel.MED, feature.getLevelFromFactor(0.77f));
		Assert.Equal(SectionedMomentumLevel.HIGH, feature.getLevelFromFactor(0.78f));

		SkiTrickList[] low = { ScriptableObject.CreateInstance<SkiTrickList>(), ScriptableObject.CreateInstance<SkiTrickList>(), ScriptableObject.CreateInstance<SkiTrickList>() };
		SkiTrickList[] med = { ScriptableObject.CreateInstance<SkiTrickList>(), ScriptableObject.CreateInstance<SkiTrickList>(), ScriptableObject.CreateInstance<SkiTrickList>() };
		feature.path_trick_lists_ = low;
		feature.med_path_trick_lists_ = med;
		feature.feature_id_ = 1;
		// While sectioned momentum is off, a MED request still gets the low list.
		Assert.Same(low[1], feature.getTrickList(1, SectionedMomentumLevel.MED, false));
		feature.use_sectioned_momentum_ = true;
		Assert.Same(med[1], feature.getTrickList(1, SectionedMomentumLevel.MED, false));
		feature.feature_id_ = 4; // kickers count their sections from the other side
		// Feature 4 counts sections from the other end: with 3 lists, section 0 gives index 2.
		Assert.Same(med[2], feature.getTrickList(0, SectionedMomentumLevel.MED, false));

		// difficulty: momentum (against the feature), path and place in the list; the window narrows with it
		SkiTrickList list = low[0];
		list.trick_list_ = new SkiTrickDesc[] { ScriptableObject.CreateInstance<SkiTrickDesc>(), ScriptableObject.CreateInstance<SkiTrickDesc>(), ScriptableObject.CreateInstance<SkiTrickDesc>() };
		feature.feature_id_ = 2;
		// The tricks' difficulty and speed window are set by their place in the list, out of 3.
		feature.setTrickPerams(list, SectionedMomentumLevel.LOW, 3);
		for (int i = 0; i < 3; ++i)
		{
			SkiTrickDesc trick = list.trick_list_[i];
			// Trick i = 0: (0.5 + 1 + 1/3) / 3 ≈ 0.611; its window is Lerp(0.5, 0.1, 0.611) ≈
			// 0.256 wide.
			Assert.Equal((0.5f + 1f + (i + 1) / 3f) / 3f, trick.dificulty_rating_, 4);
			Assert.Equal(Mathf.Lerp(0.5f, 0.1f, trick.dificulty_rating_), trick.speed_range_.getRange(), 4);
			// Every window stays inside the speed range 0.1 to 0.9.
			Assert.True(trick.speed_range_.min_ >= 0.1f - 1e-5f && trick.speed_range_.max_ <= 0.9f + 1e-5f);
			Assert.Equal(0f, trick.speed_range_.getFactorFromCenter(trick.speed_range_.getCenter()));
			// The factor from the centre is 0 at the centre and 1 at the window's edge.
			Assert.Equal(1f, trick.speed_range_.getFactorFromCenter(trick.speed_range_.max_), 4);
		}
		Assert.True(list.trick_list_[2].speed_range_.getCenter() > list.trick_list_[0].speed_range_.getCenter());
	}
}
