/*
 * Manual harness for the OpenKit calls that Leaderboard wraps. Awake initializes com_mgr_, enables
 * achievements and shows the login state. The test methods run login, download, upload,
 * achievement submission and the OpenKit leaderboard UI with fixed ids, and their callbacks write
 * counts and ranks into the output_ labels or the debug log.
 */
using UnityEngine;
using System;
using OpenKit;

public class LeaderboardTest : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Awake, which calls Init on it.
	/// </summary>
	public CommunityManager com_mgr_;
	/// <summary>
	/// Needs at least six labels: index 0 shows login state, 1 to 3 the global download, and 4 to 5
	/// the country download.
	/// </summary>
	public UILabel[] output_;
	
	/// <summary>
	/// Incremented before each achievement submission, so the first submission sends 1.
	/// </summary>
	private int achievement_progress_ = 0;
	
	void Awake()
	{
		StaticDbg.__LOG("LeaderboardTest");
		
		com_mgr_.Init();
	
		OKManager.SetAchievementsEnabled( true );
		
		output_[0].text = "Login state: " + com_mgr_.OKState;
		StaticDbg.__LOG( "com_mgr_.OKState " + com_mgr_.OKState );
	}
	
	void Update()
	{
	}
	
	void testLogin()
	{
		com_mgr_.LoginIntoOpenkit( new CommunityManager.LoginFinishCallback( loginDone ) );
	}
	
	void loginDone( bool logged_in )
	{
		StaticDbg.__LOG( "loginDone - status " + logged_in );
		output_[0].text = "Login state: " + com_mgr_.OKState;
	}

	/// <summary>
	/// Uses fixed leaderboard ids rather than Leaderboard's country map; the second id equals one
	/// of the ids that Leaderboard registers for a country.
	/// </summary>
	void testDownload()
	{
		StaticDbg.__LOG( "testDownload" );
		
		int lb_global_test_id = 759;
		int lb_country_test_id = 761;
		com_mgr_.DownloadScores( lb_global_test_id, lb_country_test_id, new OKLeaderboardDataLoader.LoadFinishCallback(downloadGlobalFinished), new OKLeaderboardDataLoader.LoadFinishCallback(downloadCountryFinished) );
	}
	
	void downloadGlobalFinished( OKLeaderboardDataLoader sender )
	{
		StaticDbg.__LOG( "downloadFinished" );

		if ( sender.GlobalScores != null )
			output_[1].text = "Num scores global: " + sender.GlobalScores.Count.ToString();
		else 
			output_[1].text = "Num scores global: invalid";
		
		if ( sender.FriendScores != null )
			output_[2].text = "Num scores friends: " + sender.FriendScores.Count.ToString();
		else
			output_[2].text = "Num scores friends: invalid";
		
		if ( sender.UserScore != null )
			output_[3].text = "User rank global: " + sender.UserScore.scoreRank.ToString();
		else 
			output_[3].text = "User rank global: invalid";
	}
	
	/// <summary>
	/// As in Leaderboard, the country loader's entries arrive in GlobalScores.
	/// </summary>
	void downloadCountryFinished( OKLeaderboardDataLoader sender )
	{
		StaticDbg.__LOG( "filling country lb entries" );
		
		if ( sender.GlobalScores != null )
			output_[4].text = "Num scores country: " + sender.GlobalScores.Count.ToString();
		else 
			output_[4].text = "Num scores country: invalid";
		
		if ( sender.UserScore != null )
			output_[5].text = "User rank country: " + sender.UserScore.scoreRank.ToString();
		else 
			output_[5].text = "User rank country: invalid";
	}
	
	/// <summary>
	/// Sends a fixed 500-point score to both boards. Unlike Leaderboard.uploadScore, only the
	/// global score gets metadata, set to 2.
	/// </summary>
	void testUpload()
	{
		StaticDbg.__LOG( "testUpload" );
		
		int lb_global_test_id = 759;
		int lb_country_test_id = 761;
		
		int score_int = 500;
		OKScore okscore = new OKScore( score_int, lb_global_test_id);
        okscore.displayString = score_int.ToString() + " pts";
        okscore.metadata = 2;
		
		OKScore okscore_country = new OKScore( score_int, lb_country_test_id );
        okscore_country.displayString = score_int.ToString() + " pts";
		
		com_mgr_.UploadScore( okscore, okscore_country, new OKLeaderboardDataPusher.UploadFinishCallback(uploadGlobalFinished), new OKLeaderboardDataPusher.UploadFinishCallback(uploadCountryFinished) );
	}
	
	void uploadGlobalFinished( OKLeaderboardDataPusher sender )
	{
		StaticDbg.__LOG( "uploadGlobalFinished" );
		if ( sender.UserRank >= 0 )
			StaticDbg.__LOG( "global rank = " + sender.UserRank );
	}
	
	void uploadCountryFinished( OKLeaderboardDataPusher sender )
	{
		StaticDbg.__LOG( "uploadCountryFinished" );
		
		if ( sender.UserRank >= 0 )
			StaticDbg.__LOG( "country rank = " + sender.UserRank );
	}

	/// <summary>
	/// Each call raises the progress by one and submits it for achievement 368; achievementFinished
	/// logs the outcome.
	/// </summary>
	void testAchievement()
	{
		achievement_progress_+=1;
	
		OKAchievementScore achievement_score = new OKAchievementScore( achievement_progress_, 368 );
		achievement_score.submitAchievementScore( new System.Action<bool, string>( achievementFinished ) );
		OKManager.SubmitAchievementScore( achievement_score );
	}

	void achievementFinished( bool success, string error )
	{
		StaticDbg.__LOG( "achievementFinished " + success + " err " + error );
	}

	void showOpenKitUI()
	{
		OpenKit.OKManager.ShowLeaderboards();
	}
}
