/*
 * Drives the leaderboard as the player does, against a play service where rivals are played by
 * switching the OPENKIT_USER variable around native calls. Start boots a data folder, confirms AT
 * if the nation picker shows, enters the rider setup and can accept the connect prompt. Other
 * seeds rival scores on the global board and a country board, and Upload copies a race's end. Rows
 * and Has read back the ranking page and achievement flags for the asserts. Environment variables,
 * PlayerPrefs and singletons are shared by the whole process, so the assembly runs tests one at a
 * time and each test boots afresh.
 */
using System;
using System.Linq;
using OpenKit;
using UnityEngine;
using Xunit;

// Issue 9: login, country, upload, boards, ranking/medals tabs and ranking achievements, with several players' scores.
public class LeaderboardTests
{
	/// <summary>
	/// Board IDs that Other submits to and that the asserts compare CountryDownload and upload IDs
	/// against; global_ takes every score, and the others are the per-nation boards picked by
	/// SelectedCountryId.
	/// </summary>
	internal const int global_ = 759, at_ = 761, de_ = 918, ru_ = 956;

	/// <summary>
	/// Read through Leaderboard.Instance on every use, so after a second Start in the same test
	/// these follow the newly booted instance.
	/// </summary>
	static Leaderboard Board { get { return Leaderboard.Instance; } }
	static CommunityManager Community { get { return Leaderboard.Instance.com_mgr_; } }

	// First run up to the rider setup page (picking a nation on the way), as the player, optionally logging in at the prompt.
	static string Start(bool login = true, string data_path = null)
	{
		// A null user means the native calls act as the default player, whose nick the asserts
		// expect to be "Player".
		Environment.SetEnvironmentVariable("OPENKIT_USER", null);
		data_path = Game.Start(data_path);
		// The picker only appears until a nation has been confirmed on this data folder, so a
		// restart on the same path skips these clicks.
		if (Player.Find("NationPickerPanel") != null)
		{
			Player.Execute("click AT");
			Player.Wait(1);
			Player.Execute("click NationConfirm");
			Player.Wait(2);
		}
		Player.Execute("click Play");
		Player.Wait(2);
		if (login)
		{
			// Accepting the connect prompt is what signs the player in; Start(false) leaves it
			// open so a test can check its text first.
			Player.Execute("click MessageOk");
			Player.Wait(1);
		}
		return data_path;
	}

	// Another player's device on the same service: signs in as nick and submits to the global and country boards.
	internal static void Other(string nick, long value, int country)
	{
		// Only while this variable is set do the login and submit calls below act as nick, not as
		// the player.
		Environment.SetEnvironmentVariable("OPENKIT_USER", nick);
		OKManager.ShowLoginToOpenKitWithDismissCallback(null);
		Player.Wait(0.1f);
		// Both scores carry the country board ID as metadata, which is where the ranking rows get
		// their flag, e.g. Carol's 8000 on de_ shows as "DE".
		new OKScore(value, global_) { metadata = country }.SubmitScoreNatively((ok, error) => { });
		new OKScore(value, country) { metadata = country }.SubmitScoreNatively((ok, error) => { });
		Player.Wait(0.1f);
		// Reset so later calls in the same test act as the player again.
		Environment.SetEnvironmentVariable("OPENKIT_USER", null);
	}

	/// <summary>
	/// Bob (20250, AT) and Carol (8000, DE) give the player one rival above and one below an upload
	/// of 12.5, which becomes 12500.
	/// </summary>
	static void BobAndCarol()
	{
		Other("Bob", 20250, at_);
		Other("Carol", 8000, de_);
	}

	// What RaceEnd does at the end of a race.
	static void Upload(float score)
	{
		// The progress fields are set before uploadScore, as a race's end sets them, and the
		// half-second wait lets both board uploads return.
		SkiRaceGameScene.Instance.race_pregress_.uploaded_score_ = score;
		SkiRaceGameScene.Instance.race_pregress_.upload_time_stamp_ = Time.time;
		Board.uploadScore(score);
		Player.Wait(0.5f);
	}

	static string[] Rows()
	{
		// Only active, non-null entries count, so unused slots of the page are skipped. Each row
		// reads rank, nick, score and flag sprite, with " *" when the rank label has the highlight
		// colour, which marks the player's own row. The score label is in thousands, e.g. Bob's
		// 20250 shows as 20.
		return Game.Find<ProgressRankingState>("RankingPage").ranking_entries_.Where(e => e != null && e.gameObject.activeInHierarchy)
			.Select(e => e.label1_.text + " " + e.label2_.text + " " + e.label3_.text + " " + e.flag_.spriteName + (e.label1_.color == e.highlight_color_ ? " *" : "")).ToArray();
	}

	/// <summary>
	/// The enum value is used as the index into the achievement list.
	/// </summary>
	static bool Has(AchievementIDs id) { return QuavitecMain.Instance.achivements_[(int)id].Completed; }

	// ---- the jobs ----

	[Fact]
	public void Job1_TheConnectPromptLogsInAndTheNextStartReadsTheSignedInUser()
	{
		string data = Start(false);
		int fired = 0;
		Board.OnUserLoggedIn += () => ++fired;
		Assert.False(Board.IsLoggedIn);
		// Start(false) left the connect prompt open, so its text can be checked before logging in.
		Assert.Equal("Log in to compare your score with riders around the world.", Game.Find<UILabel>("NotificationText").text);

		Player.Execute("click MessageOk");
		Player.Wait(1);
		Assert.True(Board.IsLoggedIn);
		// The handler was added before the click, so exactly one login event is counted.
		Assert.Equal(1, fired);
		Assert.Equal("Player", Board.GetUserNick());

		// A restart on the same data folder must read the signed-in user from the service without
		// showing the prompt again.
		Start(false, data);
		Assert.Equal(CommunityManager.OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB, Community.OKState);
		Assert.Null(Player.Find("Notification"));

		// the Facebook session closes (no one is signed in here): the state drops
		Environment.SetEnvironmentVariable("OPENKIT_USER", "Nobody");
		// With the user set to a nick that never signed in, the refresh finds no session and drops
		// back to LOGIN_PENDING.
		Community.UpdateLoginState();
		Environment.SetEnvironmentVariable("OPENKIT_USER", null);
		Assert.Equal(CommunityManager.OpenKitState.LOGIN_PENDING, Community.OKState);
	}

	[Fact]
	public void Job2_ThePickedNationWinsOverTheFailedLookUpWhichLeavesTheDefaultBoard()
	{
		Environment.SetEnvironmentVariable("OPENKIT_USER", null);
		string data = Game.Start();
		// No nation is confirmed here, so the country stays on the default RU and downloads use
		// ru_.
		Player.Wait(2);
		Assert.Equal("RU", Board.SelectedCountryId);
		Board.downloadScores();
		Assert.Equal(ru_, Community.CountryDownload.LeaderboardID);

		// This second start on the same data path still shows the picker, so Start picks and
		// confirms AT, which is then stored in PlayerPrefs.
		Start(true, data);
		Assert.Equal("AT", PlayerPrefs.GetString("PickedNation"));
		Start(false, data);
		// The stored pick outranks the default on the third start and moves the country board to
		// at_.
		Assert.Equal("AT", Board.SelectedCountryId);
		Assert.Equal(at_, Community.CountryDownload.LeaderboardID);
	}

	[Fact]
	public void Job3_AnUploadGoesToBothBoardsAndBringsBackRankAndBestScore()
	{
		Start();
		BobAndCarol();
		Upload(12.5f);

		OKLeaderboardDataPusher global = Community.GlobalUpload, country = Community.CountryUpload;
		// The 12.5 race score is multiplied by 1000 into 12500, and the display string adds "
		// pts".
		Assert.Equal(12500, global.UploadedScore.scoreValue);
		Assert.Equal("12500 pts", global.UploadedScore.displayString);
		Assert.Equal(at_, global.UploadedScore.metadata);
		Assert.Equal(at_, country.UploadedScore.LeaderboardID);
		Assert.True(global.Success && country.Success);
		// Bob's 20250 is above the player's 12500 on both boards, so the returned rank is 2 and
		// the best score is the one just sent.
		Assert.Equal(new[] { 2, 12500 }, new[] { global.UserRank, global.UserScore });
		Assert.Equal(new[] { 2, 12500 }, new[] { country.UserRank, country.UserScore });
	}

	[Fact]
	public void Job4_TheBoardsComeBackSortedByRankWithTheOwnScoreAndEachCallbackOnce()
	{
		Start();
		BobAndCarol();
		Upload(12.5f);
		int global = 0, friends = 0, country = 0;
		// A success adds 1 and a failure 100, so the {1, 1, 1} below proves each board reported
		// once and succeeded.
		Board.OnDownloadedGlobalScores += ok => global += ok ? 1 : 100;
		Board.OnDownloadedFriendsScores += ok => friends += ok ? 1 : 100;
		Board.OnDownloadedCountryScores += ok => country += ok ? 1 : 100;

		Player.Execute("click RankingTab");
		Player.Wait(0.5f);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { global, friends, country });
		Assert.Equal(new[] { "1 Bob", "2 Player", "3 Carol" }, Board.GlobalScores.Select(s => s.scoreRank + " " + s.user.UserNick));
		// Friends are the other signed-in users (Bob and Carol), kept with their global ranks, so
		// the list reads 1 and 3.
		Assert.Equal(new[] { "1 Bob", "3 Carol" }, Board.FriendScores.Select(s => s.scoreRank + " " + s.user.UserNick));
		// Only AT scores are on the country board, so Carol is missing and the player is second.
		Assert.Equal(new[] { "1 Bob", "2 Player" }, Board.CountryScores.Select(s => s.scoreRank + " " + s.user.UserNick));
		Assert.Equal(2, Board.UserScoreGlobal.scoreRank);
		Assert.Equal(2, Board.UserScoreCountry.scoreRank);
	}

	[Fact]
	public void Job5_TheRankingTabShowsEachBoardWithTheOwnRowHighlighted()
	{
		Start();
		BobAndCarol();
		Upload(12.5f);

		Player.Execute("click RankingTab");
		Player.Wait(0.5f);
		// The player is inside the shown rows, so no separate own row appears below the list.
		Assert.Equal(new[] { "1st Bob 20 AT", "2nd Player 12 AT *", "3rd Carol 8 DE" }, Rows());
		Assert.Null(Player.Find("OwnRow"));
		Player.Execute("click CountryBoard");
		Player.Wait(0.5f);
		Assert.Equal(new[] { "1st Bob 20 AT", "2nd Player 12 AT *" }, Rows());
		Player.Execute("click FriendsBoard");
		Player.Wait(0.5f);
		// The friends tab adds the player's own row among the friends by score, unlike
		// FriendScores above, which holds only Bob and Carol.
		Assert.Equal(new[] { "1st Bob 20 AT", "2nd Player 12 AT *", "3rd Carol 8 DE" }, Rows());
	}

	[Fact]
	public void Job6_TheMedalsTabShowsTheTopThreeOfTheGlobalBoard()
	{
		Start();
		BobAndCarol();
		// Dave's 5000 makes a fourth global score, so the medal tab must cut the list at three.
		Other("Dave", 5000, de_);
		Upload(12.5f);

		Player.Execute("click RankingTab");
		Player.Execute("click MedalsTab");
		Player.Wait(0.5f);
		// Medal entries read the same labels as ranking rows but carry no highlight mark.
		Assert.Equal(new[] { "1st Bob 20 AT", "2nd Player 12 AT", "3rd Carol 8 DE" }, new[] { "Gold", "Silver", "Bronze" }
			.Select(n => Game.Find<RankingEntry>(n)).Select(e => e.label1_.text + " " + e.label2_.text + " " + e.label3_.text + " " + e.flag_.spriteName));
	}

	[Fact]
	public void Job7_AFirstPlaceUploadAwardsTheMedalWithItsMessageAndTheRankingAchievements()
	{
		Start();
		BobAndCarol();
		// The ranking tab is opened before the upload here, unlike the other jobs.
		Player.Execute("click RankingTab");
		Player.Wait(0.5f);
		// 30000 beats Bob's 20250, so the player is first on the global, country and friends
		// boards. That yields the medal and the ranking achievements, but not With10Friends, as
		// there are only two friends.
		Upload(30f);

		Assert.True(Has(AchievementIDs.Medal) && Has(AchievementIDs.Global1000) && Has(AchievementIDs.National100) && Has(AchievementIDs.TopFriends));
		Assert.False(Has(AchievementIDs.With10Friends));
		Player.Execute("click RiderBack");
		Player.Wait(2);
		Player.Execute("click Play");
		Player.Wait(2);
		// The medal message waits until the rider setup is entered again, so the test goes back to
		// the menu and presses Play.
		Assert.Equal("gold-1", Game.Find<UISprite>("Medal").spriteName);
		Assert.Equal("You won the gold medal!", Game.Find<UILabel>("MedalText").text);
	}

	[Fact]
	public void Job8_TheLeaderboardTestScreensButtonsRunAgainstTheService()
	{
		Environment.SetEnvironmentVariable("OPENKIT_USER", null);
		// Scene 2 is the leaderboard test screen, whose labels print the login state and the
		// download results.
		Game.Start(null, 2);
		Func<string, string> text = name => Game.Find<UILabel>(name).text;
		Assert.Equal("Login state: LOGIN_PENDING", text("LoginState"));
		BobAndCarol();
		Player.Execute("click testLogin");
		Player.Wait(0.5f);
		Assert.Equal("Login state: PLAYER_LOGGED_IN_OPENKIT_AND_FB", text("LoginState"));

		// The three buttons are pressed in one frame, and a single wait lets all their calls
		// return.
		foreach (string button in new[] { "testUpload", "testAchievement", "showOpenKitUI" })
		{
			Player.Execute("click " + button);
		}
		Player.Wait(0.5f);
		Player.Execute("click testDownload");
		Player.Wait(0.5f);
		// Bob and Carol plus the test upload make 3 global scores and 2 friends. A global rank of
		// 3 means the test button's score lies below Carol's 8000, and the country board holds 2
		// scores with the player second.
		Assert.Equal(new[] { "Num scores global: 3", "Num scores friends: 2", "User rank global: 3", "Num scores country: 2", "User rank country: 2" },
			new[] { "GlobalScores", "FriendScores", "GlobalRank", "CountryScores", "CountryRank" }.Select(text));
	}

	// ---- the rules the jobs rest on ----

	[Fact]
	public void ALowerUploadThanTheBestGivesNoMedalMessage()
	{
		Start();
		// The first upload on an empty board ranks first, so a medal message is queued for the
		// next visit to the rider setup.
		Upload(12f);
		Player.Execute("click RiderBack");
		Player.Wait(2);
		Player.Execute("click Play");
		Player.Wait(2);
		Assert.NotNull(Player.Find("MedalMessage"));
		Player.Execute("click RewardOkButton");
		Player.Wait(0.5f);
		// 3000 is below the 12000 already kept, so nothing new should be queued.
		Upload(3f);
		Player.Execute("click RiderBack");
		Player.Wait(2);
		Player.Execute("click Play");
		Player.Wait(2);
		Assert.Null(Player.Find("MedalMessage"));
	}

	[Fact]
	public void TheFriendsBoardPutsThePlayerBelowFriendsWithHigherScores()
	{
		Start();
		Other("Ann", 40000, at_);
		BobAndCarol();
		// 5000 is below every friend's score, so the player's row comes last on the friends tab,
		// at 4th.
		Upload(5f);
		Player.Execute("click RankingTab");
		Player.Execute("click FriendsBoard");
		Player.Wait(0.5f);
		Assert.Equal(new[] { "1st Ann 40 AT", "2nd Bob 20 AT", "3rd Carol 8 DE", "4th Player 5 AT *" }, Rows());
	}

	[Fact]
	public void BelowTheTopTenThePlayersOwnRowShowsAtTheBottomAndTenFriendsEarnAnAchievement()
	{
		Start();
		for (int i = 0; i < 10; ++i)
		{
			// Ten DE riders from 50000 down to 41000 in steps of 1000 fill the top ten, so Rider9
			// ends tenth with "41".
			Other("Rider" + i, 50000 - i * 1000, de_);
		}
		Upload(1f);
		// Not yet earned right after the upload; the ten-friend achievement comes only once the
		// ranking tab has downloaded the friends board.
		Assert.False(Has(AchievementIDs.With10Friends));
		Player.Execute("click RankingTab");
		Player.Wait(0.5f);

		Assert.Equal(10, Rows().Length);
		Assert.Equal("10th Rider9 41 DE", Rows()[9]);
		RankingEntry own = Game.Find<RankingEntry>("OwnRow");
		// With 1000 points the player is 11th, outside the ten rows, so the rank shows in the
		// separate own row, which has no flag in its text.
		Assert.Equal("11th Player 1", own.label1_.text + " " + own.label2_.text + " " + own.label3_.text);
		// Rank 11 still earns Global1000, while Medal and TopFriends need first place.
		Assert.True(Has(AchievementIDs.With10Friends) && Has(AchievementIDs.Global1000));
		Assert.False(Has(AchievementIDs.Medal) || Has(AchievementIDs.TopFriends));
	}
}
