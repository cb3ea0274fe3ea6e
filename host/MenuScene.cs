// The menu scene: main menu with the nation picker, about, options and rider setup with its tabs and message box.
using UnityEngine;

public static class MenuScene
{
	/// <summary>
	/// The parking spot off the left of the screen, at x = -1000. Panels slide in from here to
	/// Vector3.zero.
	/// </summary>
	static readonly Vector3 out_ = new Vector3(-1000, 0, 0);
	// the menu's text colour: NationEntry and ButtonSelector take it as their unselected colour
	static readonly Color blue_ = new Color(1f / 255f, 170f / 255f, 225f / 255f);

	//---------------------------------------------------------------------
	public static SkiMenuSceneState Create(Transform parent)
	{
		// Main menu, about, options and rider setup are the direct children of this object, and
		// its ExclusiveChild keeps one of them shown. The scene state reaches that switch through
		// scene_controller_.
		SkiMenuSceneState menu = Build.Add<SkiMenuSceneState>("MenuScene", parent);
		ExclusiveChild states = menu.gameObject.AddComponent<ExclusiveChild>();
		menu.scene_controller_ = states;

		// The slide show gets no parent, so it sits at the scene root. It is not a child of the
		// menu, and the menu's ExclusiveChild never hides it.
		IntroSlideShow intro = Build.Add<IntroSlideShow>("IntroSlideShow", null);
		intro.cam_starting_poses_ = new Transform[3];
		// Three camera poses along x, 20 apart, at height 10 and z = -30. For example, i = 2 gives
		// (40, 10, -30).
		for (int i = 0; i < intro.cam_starting_poses_.Length; ++i)
		{
			intro.cam_starting_poses_[i] = Build.Obj("IntroCamPose" + i, null).transform;
			intro.cam_starting_poses_[i].position = new Vector3(i * 20, 10, -30);
		}
		menu.intro_slide_show_ = intro;

		// The main menu becomes the first shown child, so ExclusiveChild.Start shows it and hides
		// its siblings. About, options and rider setup also deactivate themselves as they are
		// built.
		states.switch_object_ = buildMainMenu(menu).transform;
		buildAbout(menu);
		buildOptions(menu);
		buildRiderSetup(menu);
		return menu;
	}

	//---------------------------------------------------------------------
	static MainMenuState buildMainMenu(SkiMenuSceneState menu)
	{
		MainMenuState main_menu = Build.Add<MainMenuState>("MainMenu", menu.transform);

		// The picker panel slides from out_ to the centre. NationPicker sits on that same panel
		// object, so it shows and hides with it.
		main_menu.nation_picker_ = Build.Panel("NationPickerPanel", main_menu.transform, out_, Vector3.zero);
		NationPicker picker = main_menu.nation_picker_.gameObject.AddComponent<NationPicker>();
		Build.Label("NationTitle", picker.transform, "Pick your nation");
		picker.panel_ = Build.Add<UIDraggablePanel>("NationList", picker.transform);
		// UIDraggablePanel finds its UIPanel with GetComponent on its own object, so the UIPanel
		// has to be added next to it.
		picker.panel_.gameObject.AddComponent<UIPanel>();
		Transform container = Build.Obj("Nations", picker.panel_.transform).transform;
		// One template entry inside the Nations container, handed over as a one-element array. A
		// click on it sends onNationPicked to the picker.
		NationEntry entry = Build.Add<NationEntry>("Nation", container);
		UIButtonMessage entry_button = entry.gameObject.AddComponent<UIButtonMessage>();
		entry_button.target = picker.gameObject;
		entry_button.functionName = "onNationPicked";
		entry.bg_ = Build.Sprite("NationBg", entry.transform, "nation_bg");
		entry.flag_ = Build.Sprite("NationFlag", entry.transform, string.Empty);
		entry.label_ = Build.Label("NationName", entry.transform, string.Empty);
		entry.label_.color = blue_;
		picker.nation_prefab_ = new NationEntry[] { entry };
		// The confirm panel slides from x = 200 to x = 530. Its OK button sends onNationPicked to
		// the main menu object, not to the picker, so two receivers answer to the same message
		// name.
		picker.button_ = Build.Panel("NationConfirmPanel", picker.transform, new Vector3(200, 0, 0), new Vector3(530, 0, 0));
		Build.Button("NationConfirm", picker.button_.transform, main_menu.gameObject, "onNationPicked", "OK");

		// The four buttons target the scene state object, whose moveTo… methods switch the
		// top-level pages.
		main_menu.buttons_ = Build.Panel("MenuButtons", main_menu.transform, out_, Vector3.zero);
		Transform buttons = main_menu.buttons_.transform;
		Build.Button("Play", buttons, menu.gameObject, "moveToRiderSetupState", "Play");
		Build.Button("Options", buttons, menu.gameObject, "moveToOptionsState", "Options");
		Build.Button("About", buttons, menu.gameObject, "moveToAboutQuavitecState", "About");
		Build.Button("Website", buttons, menu.gameObject, "moveToWebsite", "Website");
		return main_menu;
	}

	//---------------------------------------------------------------------
	static void buildAbout(SkiMenuSceneState menu)
	{
		AboutQuavitecState about = Build.Add<AboutQuavitecState>("AboutScreen", menu.transform);
		about.moving_panel_ = Build.Panel("AboutPanel", about.transform, out_, Vector3.zero);
		Transform panel = about.moving_panel_.transform;
		Build.Label("AboutText", panel, "Quavitec Slopestyle");
		Build.Button("VisitWebPage", panel, about.gameObject, "onVisitWebPage", "Visit our web page");
		// The Hub button sits under its own Apps object, so it can be shown or hidden apart from
		// the rest of the panel.
		about.apps_obj_ = Build.Obj("Apps", panel);
		Build.Button("Hub", about.apps_obj_.transform, about.gameObject, "onHubSelected", "More games");
		Build.Button("Guide", panel, about.gameObject, "onGuideSelected", "Guide");
		Build.Button("AboutBack", panel, about.gameObject, "onLeaveState", "Back");
		about.gameObject.SetActive(false);
	}

	//---------------------------------------------------------------------
	static void buildOptions(SkiMenuSceneState menu)
	{
		OptionsState options = Build.Add<OptionsState>("OptionsScreen", menu.transform);
		options.moving_panel_ = Build.Panel("OptionsPanel", options.transform, out_, Vector3.zero);
		Transform panel = options.moving_panel_.transform;
		// Each slider sends its message with the new float value to the options object when the
		// value changes.
		options.music_slider_ = Build.Add<UISlider>("MusicSlider", panel);
		options.music_slider_.eventReceiver = options.gameObject;
		options.music_slider_.functionName = "OnMusicSliderChange";
		options.fx_slider_ = Build.Add<UISlider>("FxSlider", panel);
		options.fx_slider_.eventReceiver = options.gameObject;
		options.fx_slider_.functionName = "OnSFXSliderChange";
		Build.Button("OptionsBack", panel, options.gameObject, "onLeaveState", "Back");
		options.gameObject.SetActive(false);
	}

	//---------------------------------------------------------------------
	static void buildRiderSetup(SkiMenuSceneState menu)
	{
		// Rider setup has its own ExclusiveChild, which switches between the rewards, ranking and
		// medals pages built below.
		RiderSetupState rider = Build.Add<RiderSetupState>("RiderSetup", menu.transform);
		ExclusiveChild tabs = rider.gameObject.AddComponent<ExclusiveChild>();
		// the message box lives in rider setup: it hides with it and shows again with it (MessageBox.isVisible)
		rider.message_box_connect_ = buildMessageBox(rider.transform);

		// tabs and buttons stay over every page; the rewards page slides the buttons in (out while a reward message is up)
		// and rider setup slides them out before leaving
		Transform rider_tabs = Build.Obj("RiderTabs", rider.transform).transform;
		// Unlike the tabs, the buttons panel starts parked at out_ and hidden, so it shows only
		// once something slides it in.
		PositionTweenedObject rider_buttons = Build.Panel("RiderButtons", rider.transform, out_, Vector3.zero);
		tabs.always_on_top_ = new Transform[] { rider_tabs, rider_buttons.transform, rider.message_box_connect_.transform };
		Transform buttons = rider_buttons.transform;
		// The tabs send to rider setup, which switches the page. Race, Tutorial and Back below
		// send to the scene state instead.
		rider.buttons_ = new ButtonSelector[] {
			tab("RewardsTab", "Rewards", rider_tabs, rider.gameObject, "moveToProgressRewards"),
			tab("RankingTab", "Ranking", rider_tabs, rider.gameObject, "moveToProgressRanking"),
			tab("MedalsTab", "Medals", rider_tabs, rider.gameObject, "moveToProgressMedals") };
		Build.Button("Race", buttons, menu.gameObject, "moveToGameScene", "Race");
		rider.tutorial_bt_ = Build.Button("Tutorial", buttons, menu.gameObject, "moveToTutorial", "Tutorial").gameObject;
		Build.Button("RiderBack", buttons, menu.gameObject, "moveToMainMenuState", "Back");

		ProgressRewardsState rewards = buildRewards(rider);
		// The rewards page is the first page rider setup shows.
		tabs.switch_object_ = rewards.transform;
		// buildRewards left a one-element array holding the grid; it is replaced with [buttons,
		// grid]. rider.mover_ gets the same array instance, so both states slide the buttons and
		// the grid together. This must come after buildRewards.
		rewards.mover_ = new PositionTweenedObject[] { rider_buttons, rewards.mover_[0] };
		rider.mover_ = rewards.mover_;
		// all pages start active, as in the scene file: their Awake (the Leaderboard's callbacks) runs when rider setup
		// first opens, then ExclusiveChild shows only the rewards page
		buildRanking(rider);
		buildMedals(rider);
		rider.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds a tab: a button with a "tab" background sprite and a blue caption, plus a
	/// ButtonSelector for its selected look.
	/// </summary>
	static ButtonSelector tab(string name, string caption, Transform parent, GameObject target, string function_name)
	{
		UIButtonMessage button = Build.Button(name, parent, target, function_name, caption);
		Build.Sprite(name + "Bg", button.transform, "tab");
		// true includes inactive children. The first UILabel found is the caption, because
		// Build.Button adds it before the background sprite.
		button.gameObject.GetComponentInChildren<UILabel>(true).color = blue_;
		return button.gameObject.AddComponent<ButtonSelector>();
	}

	//---------------------------------------------------------------------
	static MessageBox buildMessageBox(Transform parent)
	{
		MessageBox box = Build.Add<MessageBox>("MessageBox", parent);
		// The layer is set before any child is built, so every child made through Build.Obj copies
		// the message-box layer.
		box.gameObject.layer = Build.message_box_layer_;
		box.contentNotification = Build.Obj("Notification", box.transform);
		box.labelNotificationTop = Build.Label("NotificationTop", box.contentNotification.transform, string.Empty);
		box.labelNotificationCenter = Build.Label("NotificationText", box.contentNotification.transform, string.Empty);
		// The caption starts empty. The box keeps this label so it can set the button's text
		// itself.
		box.labelNotificationButton = Build.Button("MessageOk", box.contentNotification.transform, box.gameObject, "onButtonOK", string.Empty).GetComponentInChildren<UILabel>();
		box.contentAchievement = Build.Obj("AchievementMessage", box.transform);
		box.labelAchievementTop = Build.Label("AchievementTop", box.contentAchievement.transform, string.Empty);
		box.labelAchievementCenter = Build.Label("AchievementText", box.contentAchievement.transform, string.Empty);
		box.achievement_texture_ = Build.Add<UITexture>("AchievementImage", box.contentAchievement.transform);
		// The achievement and medal contents each get a scale tween and an alpha tween.
		box.achievement_scaler_ = box.contentAchievement.AddComponent<TweenScale>();
		box.achievement_alpha_ = box.contentAchievement.AddComponent<TweenAlpha>();
		box.contentMedal = Build.Obj("MedalMessage", box.transform);
		box.labelMedalTop = Build.Label("MedalTop", box.contentMedal.transform, string.Empty);
		box.labelMedalCenter = Build.Label("MedalText", box.contentMedal.transform, string.Empty);
		box.spriteMedal = Build.Sprite("Medal", box.contentMedal.transform, string.Empty);
		box.medal_scaler_ = box.contentMedal.AddComponent<TweenScale>();
		box.medal_alpha_ = box.contentMedal.AddComponent<TweenAlpha>();
		// A separate OK button, outside the three contents, that sends onButtonOK to the box like
		// the notification button does.
		box.shared_elements_ = Build.Obj("RewardOk", box.transform);
		Build.Button("RewardOkButton", box.shared_elements_.transform, box.gameObject, "onButtonOK", "OK");
		box.gameObject.SetActive(false);
		return box;
	}

	//---------------------------------------------------------------------
	static ProgressRewardsState buildRewards(RiderSetupState rider)
	{
		ProgressRewardsState rewards = Build.Add<ProgressRewardsState>("RewardsPage", rider.transform);
		// The rewards page uses the same message box that rider setup holds.
		rewards.msgbox_ = rider.message_box_connect_;
		rewards.shared_bg_ = Build.Obj("RewardsSharedBg", rewards.transform);
		rewards.reward_bg_ = Build.Obj("RewardsBg", rewards.transform);
		// The grid slides in from out_. Its one-element mover_ is widened to include the rider
		// buttons in buildRiderSetup.
		PositionTweenedObject grid = Build.Panel("RewardsGrid", rewards.transform, out_, Vector3.zero);
		rewards.mover_ = new PositionTweenedObject[] { grid };
		GameObject grid_state = Build.Obj("RewardsGridState", grid.transform);
		// One template entry; a click on it sends onAchievementSelected to the rewards page.
		AchievementEntry entry = Build.Add<AchievementEntry>("ach_0", grid_state.transform);
		UIButtonMessage entry_button = entry.gameObject.AddComponent<UIButtonMessage>();
		entry_button.target = rewards.gameObject;
		entry_button.functionName = "onAchievementSelected";
		entry.label1_ = Build.Label("AchievementName", entry.transform, string.Empty);
		entry.sprite_ = Build.Sprite("AchievementIcon", entry.transform, string.Empty);
		entry.sprite_achieved_ = Build.Sprite("AchievementDone", entry.transform, "achieved");
		rewards.achievement_entries_ = new AchievementEntry[] { entry };

		// The detail view sits under the grid, so it slides with it. states_ lists the grid view
		// first and the detail view second, and the close button sends onAchivementClosed to the
		// page.
		GameObject detail = Build.Obj("RewardDetail", grid.transform);
		rewards.title_ = Build.Label("RewardTitle", detail.transform, string.Empty);
		rewards.desc_ = Build.Label("RewardText", detail.transform, string.Empty);
		rewards.image_ = Build.Add<UITexture>("RewardImage", detail.transform);
		Build.Button("RewardClose", detail.transform, rewards.gameObject, "onAchivementClosed", "Back");
		rewards.states_ = new GameObject[] { grid_state, detail };
		return rewards;
	}

	//---------------------------------------------------------------------
	public static RankingEntry rankingEntry(string name, Transform parent)
	{
		RankingEntry entry = Build.Add<RankingEntry>(name, parent);
		entry.label1_ = Build.Label(name + "Rank", entry.transform, string.Empty);
		entry.label2_ = Build.Label(name + "Nick", entry.transform, string.Empty);
		entry.label3_ = Build.Label(name + "Score", entry.transform, string.Empty);
		entry.texture_ = Build.Add<UITexture>(name + "Picture", entry.transform);
		entry.flag_ = Build.Sprite(name + "Flag", entry.transform, string.Empty);
		entry.std_color_ = Color.grey;
		entry.highlight_color_ = Color.white;
		return entry;
	}

	static void buildRanking(RiderSetupState rider)
	{
		ProgressRankingState ranking = Build.Add<ProgressRankingState>("RankingPage", rider.transform);
		Transform board = Build.Obj("Board", ranking.transform).transform;
		// One template row goes inside Board. The player's own row sits outside it, directly under
		// the page.
		ranking.ranking_entries_ = new RankingEntry[] { rankingEntry("Row", board) };
		ranking.bottom_entry_ = rankingEntry("OwnRow", ranking.transform);
		ranking.buttons_ = new ButtonSelector[] {
			tab("CountryBoard", "Country", ranking.transform, ranking.gameObject, "moveToLocal"),
			tab("GlobalBoard", "Global", ranking.transform, ranking.gameObject, "moveToGlobal"),
			tab("FriendsBoard", "Friends", ranking.transform, ranking.gameObject, "moveToFriends") };
	}

	static void buildMedals(RiderSetupState rider)
	{
		ProgressMedalsState medals = Build.Add<ProgressMedalsState>("MedalsPage", rider.transform);
		medals.ranking_entries_ = new System.Collections.Generic.List<RankingEntry>();
		// Entries are added in this order, so index 0 is Gold, 1 Silver and 2 Bronze.
		string[] places = { "Gold", "Silver", "Bronze" };
		for (int i = 0; i < places.Length; ++i)
		{
			medals.ranking_entries_.Add(rankingEntry(places[i], medals.transform));
		}
	}
}
