/*
 * Drives the menu scene through Player commands as a user does, then checks the components the
 * menus are built from. Do runs command lines with the console captured, so asserts can read what
 * the program prints, such as "OpenURL: ..." lines or refused clicks. The jobs cover the nation
 * picker, screen slides, links, volume sliders, rider setup tabs, queued medal and achievement
 * messages, and the intro camera. The rule tests after them build panels, switches, message boxes
 * and tutorial boxes directly and check their timing, queues and UI camera event masks. The masks
 * are built from the GUI and GUIMessageBox layer indices kept below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 7: the menu jobs, driven through the host's scene as a user does, then the rules they rest on.
public class MenuTests
{
	/// <summary>
	/// Layer indices, not masks: asserts compare the UI camera's event mask with 1 &lt;&lt; index.
	/// Only the box layer means the UI is locked, and both layers mean normal input.
	/// </summary>
	static readonly int gui_ = LayerMask.NameToLayer("GUI");
	static readonly int box_layer_ = LayerMask.NameToLayer("GUIMessageBox");

	static string Do(params string[] lines)
	{
		// Every line is executed inside Game.Log, so the return value is all console output of the
		// whole batch.
		return Game.Log(() => { foreach (string line in lines) Player.Execute(line); });
	}

	static bool Shown(string name) { return Player.Find(name) != null; }
	static string Text(string name) { return Game.Find<UILabel>(name).text; }

	// a first start, the proposed nation confirmed: the main menu's buttons are up
	static string ToMainMenu()
	{
		string path = Game.Start();
		// Confirms the nation the picker proposes without choosing one, leaving the main menu
		// buttons up.
		Do("click NationConfirm", "wait 1");
		return path;
	}

	//---------------------------------------------------------------------
	[Fact]
	public void Job1_FirstRunPicksTheNationAndASecondStartGoesStraightToTheButtons()
	{
		string path = Game.Start();
		Leaderboard board = Leaderboard.Instance;
		Assert.True(Shown("NationPickerPanel"));
		Assert.False(Shown("MenuButtons"));
		List<string> names = Player.Find("Nations").GetComponentsInChildren<NationEntry>(false).Select(e => e.label_.text).ToList();
		Assert.Equal(board.CountryDataMap.Count, names.Count);
		// The list must show every country in the map once, sorted by name in the current culture.
		Assert.Equal(board.CountryDataMap.Values.Select(c => c.CountryName).OrderBy(n => n, StringComparer.CurrentCulture), names);

		Do("click DE");
		Assert.Equal("DE", board.SelectedCountryId);
		// The selected nation's label turns white and the others stay another colour.
		Assert.Equal(Color.white, Game.Find<NationEntry>("DE").label_.color);
		Assert.NotEqual(Color.white, Game.Find<NationEntry>("FR").label_.color);
		Do("click NationConfirm", "wait 1");
		Assert.Equal("DE", PlayerPrefs.GetString("PickedNation"));
		Assert.True(board.BlockCountrySelection);
		// Once confirmed, country selection is blocked, so this later SetCountry must leave DE in
		// place.
		board.SetCountry("FR");
		Assert.Equal("DE", board.SelectedCountryId);
		Assert.False(Shown("NationPickerPanel"));
		Assert.True(Shown("Play"));

		// Saved before the restart so the next start on the same data folder reads the pick.
		PlayerPrefs.Save();
		Game.Start(path);
		Assert.False(Shown("NationPickerPanel"));
		Assert.True(Shown("Play"));
		Assert.Equal("DE", Leaderboard.Instance.SelectedCountryId);
	}

	[Fact]
	public void Job2_EachScreenOpensAfterTheButtonsSlideOutAndComesBack()
	{
		ToMainMenu();
		foreach (string[] screen in new[] { new[] { "Options", "OptionsScreen", "OptionsBack" },
			new[] { "About", "AboutScreen", "AboutBack" }, new[] { "Play", "RiderSetup", "RiderBack" } })
		{
			// After 0.1 s the buttons are still sliding out, so the screen must not be up yet.
			Do("click " + screen[0], "wait 0.1");
			Assert.True(Shown("MenuButtons"));
			Assert.False(Shown(screen[1]));
			// The screen is only shown once the buttons' slide has ended, which happens within
			// this second.
			Do("wait 1");
			Assert.True(Shown(screen[1]));
			Assert.False(Shown("MenuButtons"));
			Do("click " + screen[2], "wait 1");
			Assert.False(Shown(screen[1]));
			Assert.True(Shown("Play"));
		}
		string url = Localization.Localize("MENU_MAIN_WEB_URL");
		Assert.StartsWith("http", url);
		// The Website button prints the localized URL it opens, which the captured log shows.
		Assert.Contains("OpenURL: " + url, Do("click Website"));
	}

	[Fact]
	public void Job3_AboutOpensItsLinksAndLeavesByBackOrEscape()
	{
		ToMainMenu();
		Do("click About", "wait 1");
		string log = Do("click VisitWebPage", "click Hub", "click Guide");
		// Each of the three links prints one OpenURL line.
		Assert.Equal(3, log.Split('\n').Count(l => l.StartsWith("OpenURL: http")));
		// Escape leaves the About screen just as its back button does.
		Do("key escape", "wait 1");
		Assert.False(Shown("AboutScreen"));
		Assert.True(Shown("Play"));
	}

	[Fact]
	public void Job4_SlidersSetTheVolumesAtOnceAndTheNextStartAppliesThem()
	{
		string path = ToMainMenu();
		Do("click Options", "wait 1");
		Assert.Contains("OptionsPanel/MusicSlider: <1>", Do("show"));
		// The slider handler runs at once and prints the new value, before the screen is left.
		Assert.Contains("OnMusicSliderChange 0.25", Do("slide MusicSlider 0.25"));
		Do("slide FxSlider 0.5");
		Assert.Equal(0.25f, JukeboxPlayer.Instance.music_volume_);
		Assert.Equal(0.5f, SoundTools.Instance.getSoundVolume());
		Do("click OptionsBack", "wait 1");
		Assert.True(Shown("Play"));
		// The values are stored under these keys once the screen is left by its back button.
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("music_slider_"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("fx_slider_"));

		Game.Start(path);
		// On the next start the stored music value reaches the music source's volume itself.
		Assert.Equal(0.25f, JukeboxPlayer.Instance.music_source_.volume);
		Assert.Equal(0.5f, SoundTools.Instance.getSoundVolume());
		Do("click Options", "wait 1");
		string shown = Do("show");
		Assert.Contains("OptionsPanel/MusicSlider: <0.25>", shown);
		Assert.Contains("OptionsPanel/FxSlider: <0.5>", shown);
		Do("key escape", "wait 1");
		// Leaving by escape keeps the stored value.
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("music_slider_"));
	}

	[Fact]
	public void Job5_RiderSetupTabsConnectPromptTutorialButtonAndRace()
	{
		string path = ToMainMenu();
		Do("click Play", "wait 1");
		// No login has happened, so entering the rider setup shows the connect prompt, and without
		// tutorial_complete the Tutorial button stays hidden.
		Assert.False(Leaderboard.Instance.IsLoggedIn);
		Assert.Equal(Localization.Localize("MENU_PROGRESS_LOGIN_TITLE"), Text("NotificationTop"));
		Assert.False(Shown("Tutorial"));
		// With the prompt up, the tab click leaves the rewards page in place.
		Do("click RankingTab", "wait 0.1");
		Assert.True(Shown("RewardsPage"));
		Do("click MessageOk", "wait 1");
		Assert.True(Leaderboard.Instance.IsLoggedIn);
		Assert.False(Shown("MessageBox"));

		foreach (string[] tab in new[] { new[] { "RankingTab", "RankingPage" }, new[] { "MedalsTab", "MedalsPage" }, new[] { "RewardsTab", "RewardsPage" } })
		{
			Do("click " + tab[0], "wait 0.1");
			Assert.True(Shown(tab[1]));
			foreach (ButtonSelector other in SkiMenuSceneState.Instance.RiderSetupState.buttons_)
			{
				// Only the clicked tab's label is white; every other tab button has another
				// colour.
				Assert.Equal(other.name == tab[0], other.GetComponentInChildren<UILabel>().color == Color.white);
			}
		}
		// Exactly one of the three pages may be shown after the last switch.
		Assert.Single(new[] { "RewardsPage", "RankingPage", "MedalsPage" }, Shown);

		QuavitecMain.Instance.force_tutorial_ = true;
		Do("click Race", "wait 1");
		// Starting the race clears the forced tutorial flag.
		Assert.False(QuavitecMain.Instance.force_tutorial_);
		Assert.True(Shown("RaceScene"));
		Assert.False(Shown("MenuScene"));

		// Once tutorial_complete is set and saved, the next start shows a Tutorial button in the
		// rider setup.
		PlayerPrefs.SetInt("tutorial_complete", 1);
		PlayerPrefs.Save();
		Game.Start(path);
		Do("click Play", "wait 1", "click Tutorial");
		// The Tutorial button sets the flag, and the race it starts runs with the tutorial
		// enabled.
		Assert.True(QuavitecMain.Instance.force_tutorial_);
		Do("wait 1");
		Assert.True(Shown("RaceScene"));
		Assert.True(SkiRaceGameScene.Instance.tutorial_enabled_);
	}

	[Fact]
	public void Job6_MedalAndAchievementMessagesShowOneAfterAnotherWithTheUiLockedForTheMedal()
	{
		ToMainMenu();
		UICamera ui = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;
		// as a race's end does: a gold medal, then an achievement
		QuavitecMain.Instance.SetMedalAward(1);
		QuavitecMain.Instance.Award(AchievementIDs.Global1000);

		string log = Do("click Play", "wait 1");
		Assert.Contains("play medal", log);
		Assert.Equal(Localization.Localize("MENU_MEDAL_GOT_GOLD"), Text("MedalText"));
		Assert.Equal("gold-1", Game.Find<UISprite>("Medal").spriteName);
		// The medal message locks input to the message box layer, so the tab click is refused and
		// logged.
		Assert.Equal(1 << box_layer_, ui.eventReceiverMask.value);
		Assert.Contains("'RankingTab' does not take input now", Do("click RankingTab"));

		log = Do("click RewardOkButton", "wait 0.1");
		Assert.Contains("play reward", log);
		Assert.False(Shown("MedalMessage"));
		Assert.Equal(QuavitecMain.Instance.achivements_[(int)AchievementIDs.Global1000].LocedName, Text("AchievementTop"));
		// The achievement message does not lock the UI, so GUI input is open again.
		Assert.Equal((1 << gui_) | (1 << box_layer_), ui.eventReceiverMask.value);

		Do("click RewardOkButton", "wait 0.1");
		// After the rewards the connect prompt follows, since the player is not logged in.
		Assert.Equal(Localization.Localize("MENU_PROGRESS_LOGIN_TITLE"), Text("NotificationTop"));
		Assert.False(Shown("RewardOkButton"));
		Do("click MessageOk", "wait 1");
		Assert.False(Shown("MessageBox"));
		Assert.True(Shown("Race"));
	}

	[Fact]
	public void Job7_IntroCameraMovesThroughItsPosesWhileTheMenuIsUpAndStopsWhenLeft()
	{
		ToMainMenu();
		BasicFollowCam follow = SkiRaceGameScene.Instance.ski_controller_.Cam;
		Transform cam = follow.getTargetCam().transform;
		// The follow camera stays off in the menu while the camera sits under an intro pose.
		Assert.False(follow.enabled);
		Transform pose = cam.parent;
		Assert.StartsWith("IntroCamPose", pose.name);
		Vector3 start = cam.position;
		Player.Wait(0.5f);
		Assert.Same(pose, cam.parent);
		// Within its pose the camera moves along x at about one unit per second: 0.5 s gives +0.5,
		// checked to one decimal.
		Assert.Equal(start.x + 0.5f, cam.position.x, 1);
		Player.Wait(3);
		// After three more seconds the camera has moved on to another intro pose.
		Assert.NotSame(pose, cam.parent);
		Assert.StartsWith("IntroCamPose", cam.parent.name);

		Do("click Play", "wait 1", "click MessageOk", "wait 1", "click Race", "wait 0.1");
		// Starting the race turns on the follow camera, and the pose changes stop, so the parent
		// stays put for four seconds.
		Assert.True(follow.enabled);
		pose = cam.parent;
		Player.Wait(4);
		Assert.Same(pose, cam.parent);
	}

	//---------------------------------------------------------------------
	[Fact]
	public void PanelCallsBackOnlyWhenItsSlideEndsAndAHiddenPanelIgnoresHide()
	{
		Game.Start();
		int calls = 0;
		// The panel is built at the shown position (zero) with its hidden one at x -1000.
		PositionTweenedObject panel = Build.Panel("TestPanel", null, new Vector3(-1000, 0, 0), Vector3.zero);
		// Hiding a panel that is not active does nothing and never calls back.
		panel.HidePanel(false, () => ++calls);
		Player.Wait(1);
		Assert.Equal(0, calls);
		Assert.False(panel.gameObject.activeSelf);

		panel.ShowPanel(() => ++calls);
		// Showing activates the panel at once, but the callback waits for the slide to end,
		// between 0.1 and 0.6 s.
		Player.Wait(0.1f);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(0, calls);
		Player.Wait(0.5f);
		Assert.Equal(1, calls);
		Assert.Equal(Vector3.zero, panel.transform.localPosition);
		// Showing a panel that is already up gives no second callback.
		panel.ShowPanel(() => ++calls);
		Player.Wait(0.5f);
		Assert.Equal(1, calls);

		// Hiding calls back when the slide ends and then deactivates the panel and clears Active.
		panel.HidePanel(false, () => ++calls);
		Player.Wait(0.5f);
		Assert.Equal(2, calls);
		Assert.False(panel.gameObject.activeSelf);
		Assert.False(panel.Active);
	}

	[Fact]
	public void ExclusiveChildShowsOneChildAndLeavesThoseOnTop()
	{
		Game.Start();
		GameObject parent = new GameObject("Switch");
		GameObject[] kids = new[] { "A", "B", "Top" }.Select(n => Build.Obj(n, parent.transform)).ToArray();
		ExclusiveChild exclusive = parent.AddComponent<ExclusiveChild>();
		exclusive.always_on_top_ = new[] { kids[2].transform };
		exclusive.switch_object_ = kids[0].transform;
		// The switch is applied on the next frame, so one zero wait is needed before the check.
		Player.Wait(0);
		// Only the switch object and the always-on-top children stay active.
		Assert.Equal(new[] { true, false, true }, kids.Select(k => k.activeSelf));

		exclusive.switch_object_ = kids[1].transform;
		// Setting the field alone changes nothing until the next frame.
		Assert.True(kids[0].activeSelf);
		Player.Wait(0);
		Assert.Equal(new[] { false, true, true }, kids.Select(k => k.activeSelf));
		Assert.Same(kids[1].transform, exclusive.CurrentTransform);
	}

	[Fact]
	public void MessageBoxQueuesWhileVisibleCallsBackOnOkAndKeepsDelayedOnesUntilAsked()
	{
		ToMainMenu();
		MessageBox box = SkiMenuSceneState.Instance.RiderSetupState.message_box_connect_;
		UICamera ui = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;
		List<string> closed = new List<string>();
		box.Show("First", "text", "ok", false, MessageBox.MessageType.Notification, ok => closed.Add("First " + ok), string.Empty, null);
		// A second Show while a message is up is queued behind it, not shown over it.
		box.Show("Second", "text", "ok", false, MessageBox.MessageType.Notification, ok => closed.Add("Second " + ok), string.Empty, null);
		// Delayed messages stay out of the visible queue until ShowDelayedQueue, but
		// HasRewardMessages already counts this medal.
		box.AddToDelayedQueue(new MessageBoxMessage { MessageTopLoca = "Medal", LockUI = true, MessageType = MessageBox.MessageType.Medal, ImageName = "silver-1" });
		Assert.Equal("First", box.labelNotificationTop.text);
		Assert.Equal((1 << gui_) | (1 << box_layer_), ui.eventReceiverMask.value);
		Assert.True(box.HasRewardMessages());

		// OK calls the shown message's callback with true and brings up the next in the queue.
		box.onButtonOK();
		Assert.Equal(new[] { "First True" }, closed);
		Assert.Equal("Second", box.labelNotificationTop.text);
		box.onButtonOK();
		Assert.False(box.IsVisible);
		Assert.True(box.HasPendingMessages());
		box.onButtonOK();
		Assert.Equal(new[] { "First True", "Second True" }, closed);

		// The medal asks to lock the UI, so while it is up the mask holds only the box layer.
		box.ShowDelayedQueue();
		Assert.Equal("Medal", box.labelMedalTop.text);
		Assert.Equal(1 << box_layer_, ui.eventReceiverMask.value);
		box.onButtonOK();
		// After the last OK both queues are empty and normal input returns.
		Assert.False(box.HasPendingMessages());
		Assert.False(box.HasRewardMessages());
		Assert.Equal((1 << gui_) | (1 << box_layer_), ui.eventReceiverMask.value);
	}

	[Fact]
	public void TutorialBoxLocksTheUiToItsButtonsAndGivesTheMessageBoxBackWhenHidden()
	{
		Game.Start();
		UICamera ui = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;
		GameObject holder = Build.Obj("TestTutorial", ui.transform);
		// The holder is inactive before the component is added.
		holder.SetActive(false);
		TutorialBox box = holder.AddComponent<TutorialBox>();
		box.buttons_ = new[] { Build.Obj("TestTutorialOk", holder.transform) };
		box.ShowTutorial();
		// Showing the tutorial limits input to the box layer and moves its buttons onto that layer
		// so they still take clicks.
		Assert.Equal(1 << box_layer_, ui.eventReceiverMask.value);
		Assert.Equal(box_layer_, box.buttons_[0].layer);
		box.HideTutorial();
		// Hiding gives the buttons back to the GUI layer and opens both layers again for the
		// message box.
		Assert.Equal((1 << gui_) | (1 << box_layer_), ui.eventReceiverMask.value);
		Assert.Equal(gui_, box.buttons_[0].layer);
	}

	[Fact]
	public void NationPickerHidesItsConfirmButtonWhenTheListIsDragged()
	{
		Game.Start();
		Assert.True(Shown("NationConfirm"));
		Assert.Equal(Color.white, Game.Find<NationEntry>(Leaderboard.Instance.SelectedCountryId).label_.color);
		// A momentum on the list stands for a drag; during the next second it hides the confirm
		// button and clears the selection colour.
		Game.Find<UIDraggablePanel>("NationList").currentMomentum = Vector3.up;
		Player.Wait(1);
		Assert.False(Shown("NationConfirm"));
		Assert.NotEqual(Color.white, Game.Find<NationEntry>(Leaderboard.Instance.SelectedCountryId).label_.color);
	}
}
