/*
 * Wraps the OpenKit client for login and leaderboard traffic. CommunityManager tracks login in
 * ok_state_, which climbs from NOT_INIT through LOGIN_PENDING to a logged-in value. Init
 * configures OKManager and tries to pick up an existing user. LoginIntoOpenkit shows the login UI
 * and reports the result once through login_callback_, either from the per-frame poll in Update or
 * from the dismiss callback CheckLoginState. DownloadScores and UploadScore each start one global
 * and one country request, kept in two-slot arrays indexed by ScoreType. OKLeaderboardDataLoader
 * counts outstanding requests and calls back when all have answered, and OKLeaderboardDataPusher
 * submits a score and then uses a loader to learn the player's rank.
 */
using System;
using System.Collections.Generic;
using OpenKit;
using UnityEngine;


//#################################################################
// wrapper of openKit that provides needed functionality
public class CommunityManager : OKBaseInitializer
{
    /// <summary>
    /// The values are ordered, so the &gt;= test in UpdateLoginState treats both
    /// PLAYER_LOGGED_IN_OPENKIT (2) and PLAYER_LOGGED_IN_OPENKIT_AND_FB (3) as logged in. Only the
    /// last value counts as a finished login for callbacks.
    /// </summary>
    public enum OpenKitState{ 
        NOT_INIT=0, 
        LOGIN_PENDING, 
        PLAYER_LOGGED_IN_OPENKIT, 
        PLAYER_LOGGED_IN_OPENKIT_AND_FB
    };
    /// <summary>
    /// Used as the index into downloads_ and uploads_: GLOBAL_SCORES is slot 0 and COUNTRY_SCORES
    /// is slot 1.
    /// </summary>
    public enum ScoreType{ GLOBAL_SCORES, COUNTRY_SCORES};

    /// <summary>
    /// Receives true only when the state reached PLAYER_LOGGED_IN_OPENKIT_AND_FB; an OpenKit login
    /// without an open Facebook session reports false.
    /// </summary>
    public delegate void LoginFinishCallback( bool logged_in );

    OpenKitState ok_state_;
    /// <summary>
    /// Set by LoginIntoOpenkit and nulled after its first invocation, so each login request is
    /// answered at most once.
    /// </summary>
    LoginFinishCallback login_callback_;
    /// <summary>
    /// While true, Update polls every frame for the login to complete.
    /// </summary>
    bool check_login_state_ = false;
    /// <summary>
    /// Each DownloadScores call replaces these with new loaders; until the first call the slots are
    /// null, so GlobalDownload and CountryDownload can return null.
    /// </summary>
    OKLeaderboardDataLoader[] downloads_ = new OKLeaderboardDataLoader[2];
    /// <summary>
    /// Null until UploadScore runs; each call replaces both pushers.
    /// </summary>
    OKLeaderboardDataPusher[] uploads_ = new OKLeaderboardDataPusher[2];
    /// <summary>
    /// Filled later by the Facebook friends request in initOKUser; stays 0 until that request
    /// answers, or when it returns no list.
    /// </summary>
    int num_friends_ = 0;

    //---------------------------------------------------------------------
    // read only
    public OpenKitState OKState
    {
        get { return ok_state_; }
    }


    //---------------------------------------------------------------------
    // read only
    public OKLeaderboardDataLoader GlobalDownload
    {
        get { return downloads_[(int)ScoreType.GLOBAL_SCORES]; }
    }

    
    //---------------------------------------------------------------------
    // read only
    public OKLeaderboardDataLoader CountryDownload
    {
        get { return downloads_[(int)ScoreType.COUNTRY_SCORES]; }
    }


    //---------------------------------------------------------------------
    // read only
    public OKLeaderboardDataPusher GlobalUpload
    {
        get { return uploads_[(int)ScoreType.GLOBAL_SCORES]; }
    }


    //---------------------------------------------------------------------
    // read only
    public OKLeaderboardDataPusher CountryUpload
    {
        get { return uploads_[(int)ScoreType.COUNTRY_SCORES]; }
    }

    //---------------------------------------------------------------------
    // read only
    public int NumberOfFriends
    {
        get { return num_friends_; }
    }


    //---------------------------------------------------------------------
    private void SetupOpenKit()
    {
        // Loading first fills OKSettings.AppKey and AppSecretKey, which Configure reads on the
        // next lines.
        OKSettings.Load();
        string server_url = "https://api.openkit.io";
        OKManager.Configure(OKSettings.AppKey, OKSettings.AppSecretKey, server_url);
        // Achievements and Google login are switched off in OpenKit for this app.
        OKManager.SetAchievementsEnabled(false);               
        OKManager.SetGoogleLoginEnabled (false); 
    }


    //---------------------------------------------------------------------
    public void Init()
    {
        // base.Awake runs here explicitly, and OKManager is configured before initOpenKit, so the
        // user lookup in initOKUser goes to a configured client.
        base.Awake();
        SetupOpenKit();
        initOpenKit()        ;
    }


    //---------------------------------------------------------------------
    void ViewWillAppear(object sender, EventArgs e)
    {
        // The view lifecycle handlers only log, except ViewDidDisappear, which also refreshes the
        // login state.
        StaticDbg.__LOG("OK ViewWillAppear");
    }


    //---------------------------------------------------------------------
    void ViewWillDisappear(object sender, EventArgs e)
    {
        StaticDbg.__LOG("OK ViewWillDisappear");
    }


    //---------------------------------------------------------------------
    void ViewDidAppear(object sender, EventArgs e)
    {
        StaticDbg.__LOG("OK ViewDidAppear");
    }


    //---------------------------------------------------------------------
    void ViewDidDisappear(object sender, EventArgs e)
    {
        StaticDbg.__LOG("OK ViewDidDisappear");
        // Refreshes ok_state_ when the OpenKit view closes; CheckLoginState also invokes and
        // clears login_callback_ if one is set.
        CheckLoginState();
        // when login dialog is finished, check if logged in and notify
        if (login_callback_ != null)
        {
            login_callback_(ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB);
        }
    }


    //---------------------------------------------------------------------
    // when sequential loggin call after unity editor stop, we struggle
    // to initialize again to have non-null object user, this fixes it
    void Update()
    {
        // This poll works alongside the dismiss callback. While LOGIN_PENDING it retries
        // initOKUser each frame in case the OpenKit user appears later, and it tells the caller
        // true as soon as the Facebook-backed state is reached.
        if (check_login_state_)
        {
            if (ok_state_ == OpenKitState.LOGIN_PENDING)
            {
                initOKUser();
            }

            if (ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB)
            {
                // Stopping the poll and nulling the callback here keep CheckLoginState from
                // reporting the same login a second time.
                check_login_state_ = false;
                if (login_callback_ != null)
                {
                    login_callback_(true);
                    login_callback_ = null;
                }
            }
        }
    }


    //---------------------------------------------------------------------
    public void LoginIntoOpenkit(LoginFinishCallback callback)
    {
        StaticDbg.__LOG("LoginIntoOpenkit " + ok_state_);
        // An already complete login returns at once and the given callback is never invoked.
        if (ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB)
        {
            return;
        }

        check_login_state_ = true;
        login_callback_ = callback;
        // Forcing LOGIN_PENDING lets Update and UpdateLoginState retry initOKUser until a user
        // appears.
        ok_state_ = OpenKitState.LOGIN_PENDING;
        // CheckLoginState runs when the login UI is dismissed, and it reports the outcome whether
        // or not the login succeeded.
        OKManager.ShowLoginToOpenKitWithDismissCallback(CheckLoginState);
    }
    

    //---------------------------------------------------------------------
    public void UpdateLoginState()
    {
        // Two cases go back to pending and retry: a login that is still pending, and a
        // Facebook-backed login whose session is no longer open. Example:
        // PLAYER_LOGGED_IN_OPENKIT_AND_FB with the session closed becomes LOGIN_PENDING, and
        // initOKUser may then settle on PLAYER_LOGGED_IN_OPENKIT if OpenKit still has a user.
        if (ok_state_ == OpenKitState.LOGIN_PENDING ||
           (ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB && !OKManager.IsFBSessionOpen()))
        {
             ok_state_ = OpenKitState.LOGIN_PENDING;
             initOKUser();
        }
        else if (ok_state_ >= OpenKitState.PLAYER_LOGGED_IN_OPENKIT && 
                 OKManager.GetCurrentUser() == null                  )
        {
             // Reached when the state is logged in (value 2 or 3, by the >= test) but OpenKit no
             // longer has a current user.
             ok_state_ = OpenKitState.NOT_INIT;
        }
    }


    //---------------------------------------------------------------------
    public void CheckLoginState()
    {
        StaticDbg.__LOG("CheckLoginState");
        UpdateLoginState();
        // The caller is told even on failure: the callback gets false unless the refresh reached
        // PLAYER_LOGGED_IN_OPENKIT_AND_FB. Afterwards both the callback and the polling flag are
        // cleared.
        if (login_callback_ != null)
        {
            login_callback_(ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB);
            login_callback_ = null;
        }
        check_login_state_ = false;
    }


    //---------------------------------------------------------------------
    private void initOpenKit()
    {
        // Runs only from NOT_INIT, so calling Init again after a login leaves the state alone.
        if (ok_state_ != OpenKitState.NOT_INIT)
        { 
            return;
        }

        StaticDbg.__LOG("initOpenKit");
        // Setting LOGIN_PENDING first means a later UpdateLoginState call retries initOKUser if no
        // user exists yet.
        ok_state_ = OpenKitState.LOGIN_PENDING;
        initOKUser();
    }

    
    //---------------------------------------------------------------------
    private void initOKUser()
    {
        // don't have to login in editor
        if (ok_state_ == OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB || Application.isEditor)
        {
            return;
        }
        // Every caller sets LOGIN_PENDING before getting here, so without a current OpenKit user
        // the state stays pending for a later retry.
        OKUser user = OKManager.GetCurrentUser();
        if (user == null)
        {
            return;
        }
        StaticDbg.__LOG("initOKUser");
        // An OpenKit user with an open Facebook session counts as fully logged in; without one,
        // the state stops at PLAYER_LOGGED_IN_OPENKIT.
        ok_state_ = OKManager.IsFBSessionOpen() ? 
            OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB : OpenKitState.PLAYER_LOGGED_IN_OPENKIT;

        StaticDbg.__LOG("Logged into OpenKit as " + user.UserNick + 
                " with fb id " + user.FBUserID + " and openkit id " + user.OKUserID);

        // The friend count arrives later through this delegate, and a null list counts as 0
        // friends.
        OKFacebookUtilities.GetFacebookFriendsList(
            delegate(List<String> friends, OKException exception) {
                num_friends_ = (friends == null) ? 0 : friends.Count;
                StaticDbg.__LOG("Received " + num_friends_ + " friends");
            }
        );
    }

    #region Ranking
    //---------------------------------------------------------------------
    public void DownloadScores(int global_lb, int country_lb, OKLeaderboardDataLoader.LoadFinishCallback global_callback, OKLeaderboardDataLoader.LoadFinishCallback country_callback)
    {
        // The two requests run side by side and report separately through their own callbacks.
        downloadGlobalScores(global_lb, global_callback);
        downloadCountryScores(country_lb, country_callback);
    }

   
    //---------------------------------------------------------------------
    private void downloadGlobalScores(int lb_id, OKLeaderboardDataLoader.LoadFinishCallback callback)
    {
        int score_type = (int)ScoreType.GLOBAL_SCORES;
        // The global loader also fetches the player's top score and Facebook friends' scores.
        // QuavitecMain reads these FriendScores for the friends achievements.
        downloads_[score_type] = new OKLeaderboardDataLoader(lb_id, true, true);
        downloads_[score_type].ExecuteGetScoresAsync(callback);
    }


    //---------------------------------------------------------------------
    private void downloadCountryScores(int lb_id, OKLeaderboardDataLoader.LoadFinishCallback callback)
    {
        int score_type = (int)ScoreType.COUNTRY_SCORES;
        // The country loader fetches the player's score but not friends' scores, so
        // CountryDownload.FriendScores stays null.
        downloads_[score_type] = new OKLeaderboardDataLoader(lb_id, true, false);
        downloads_[score_type].ExecuteGetScoresAsync(callback);
    }
    #endregion Ranking


    #region Uploading
    //---------------------------------------------------------------------
    public void UploadScore(OKScore global_score, OKScore country_score, OKLeaderboardDataPusher.UploadFinishCallback global_callback, OKLeaderboardDataPusher.UploadFinishCallback country_callback)
    {
        uploadGlobalScores(global_score, global_callback);
        uploadCountryScores(country_score, country_callback);
    }

    
    //---------------------------------------------------------------------
    private void uploadGlobalScores(OKScore score, OKLeaderboardDataPusher.UploadFinishCallback callback)
    {
        int score_type = (int)ScoreType.GLOBAL_SCORES;
        // With the rank flag true, the pusher looks up the player's rank after submitting.
        // UserRank stays -1 until that lookup answers.
        uploads_[score_type] = new OKLeaderboardDataPusher(score, true);
        uploads_[score_type].ExecuteUploadScoreAsync(callback);
    }


    //---------------------------------------------------------------------
    private void uploadCountryScores(OKScore score, OKLeaderboardDataPusher.UploadFinishCallback callback)
    {
        int score_type = (int)ScoreType.COUNTRY_SCORES;
        // The country upload also asks for the rank, which QuavitecMain uses for the national
        // top-100 check.
        uploads_[score_type] = new OKLeaderboardDataPusher(score, true);
        uploads_[score_type].ExecuteUploadScoreAsync(callback);
    }
    #endregion Uploading
}

//#################################################################
public class OKLeaderboardDataLoader
{ 
    /// <summary>
    /// Finished is true for every value except PENDING.
    /// </summary>
    public enum Status{ PENDING, CANCELLED, SUCCEEDED, FAILED};
    public delegate void LoadFinishCallback( OKLeaderboardDataLoader sender );

    /// <summary>
    /// Replaced by each non-empty successful result and sorted by ascending rank; null until the
    /// first such result.
    /// </summary>
    List<OKScore> global_scores_;
    List<OKScore> friend_scores_;
    /// <summary>
    /// Null both when the player has no score and when the request failed; Finished and the stored
    /// status tell the two apart.
    /// </summary>
    OKScore user_score_;
    LoadFinishCallback finished_cb_;
    int leaderboard_id_;
    Status status_;
    bool load_userscore_;
    bool load_friendsscore_;
    /// <summary>
    /// Number of OpenKit requests still awaiting a reply; finish runs when it drops to 0.
    /// </summary>
    int callback_pendings_;


    //---------------------------------------------------------------------
    public OKLeaderboardDataLoader(int leaderboard_id)
    {
        // This constructor loads neither the user's nor the friends' scores through
        // ExecuteGetScoresAsync. OKLeaderboardDataPusher uses it together with
        // ExecuteGetUserScoreAsync.
        leaderboard_id_ = leaderboard_id;
        status_ = Status.PENDING;
        callback_pendings_ = 0;
        load_userscore_ = false;
        load_friendsscore_ = false;
    }

    
    //---------------------------------------------------------------------
    public OKLeaderboardDataLoader(int leaderboard_id, bool load_userscore, bool load_friendsscore)
    {
        leaderboard_id_ = leaderboard_id;
        status_ = Status.PENDING;
        load_userscore_ = load_userscore;
        load_friendsscore_ = load_friendsscore;
    }


    //---------------------------------------------------------------------
    public List<OKScore> GlobalScores
    {
        get { return global_scores_; }
    }


    //---------------------------------------------------------------------
    public List<OKScore> FriendScores
    {
        get { return friend_scores_; }
    }


    //---------------------------------------------------------------------
    public OKScore UserScore
    {
        get { return user_score_; }
    }


    //---------------------------------------------------------------------
    public int LeaderboardID
    {
        get { return leaderboard_id_; }
    }


    //---------------------------------------------------------------------
    public bool Finished
    {
        get { 
            return status_ != Status.PENDING;
        }
    }


    //---------------------------------------------------------------------
    public bool Canceled
    {
        get {
            return status_ == Status.CANCELLED;
        }
    }
 

    //---------------------------------------------------------------------
    // To sort scores by rank using the comparison functor
    private static int SortByRank(OKScore a, OKScore b) 
    {
        // Orders by ascending scoreRank: ranks 5, 2, 9 sort to 2, 5, 9.
        if (a.scoreRank < b.scoreRank) return -1;
        if (a.scoreRank > b.scoreRank) return 1;
        return 0;
    }


    //---------------------------------------------------------------------
    public void ExecuteGetScoresAsync(LoadFinishCallback callback)
    {
        finished_cb_ = callback;
        // The counter starts at 1 for the global request and grows by 1 for each optional request.
        // With both flags set, three replies are expected before finish runs.
        callback_pendings_ = 1;
        OKLeaderboard LB = new OKLeaderboard();
        LB.LeaderboardID = leaderboard_id_;
        StaticDbg.__LOG("ExecuteGetGlobalScoresAsync " + leaderboard_id_);
        LB.GetGlobalScores(1, GlobalLoadFinished);
        if (load_friendsscore_)
        { 
            callback_pendings_ += 1;
            LB.GetFacebookFriendsScores(FriendsLoadFinished);
        }
        
        if (load_userscore_)
        {
            // Cleared before the request so a score from an earlier run is not reported as new.
            user_score_ = null;
            callback_pendings_ += 1;
            LB.GetUsersTopScore(UserScoreLoadFinished);
        }
    }


    //---------------------------------------------------------------------
    public void ExecuteGetUserScoreAsync(LoadFinishCallback callback)
    {
        finished_cb_ = callback;
        // Only one reply is expected here; the global and friend lists keep whatever they held.
        callback_pendings_ = 1;
        user_score_ = null;
        OKLeaderboard LB = new OKLeaderboard();
        LB.LeaderboardID = leaderboard_id_;
        LB.GetUsersTopScore(UserScoreLoadFinished);
    }


    //---------------------------------------------------------------------
    // Callback functions
    private void GlobalLoadFinished(List<OKScore> scores, OKException e)
    {
        // Decrementing first means the last reply to arrive, whichever one it is, calls finish.
        callback_pendings_ -= 1;
        StaticDbg.__LOG("GlobalLoadFinished for lb " + leaderboard_id_);
        if (e == null)
        {
            // An empty successful result keeps the previous list, or null, rather than storing an
            // empty one.
            if (scores.Count > 0)
            {
                global_scores_ = scores;
                // Sorts the received list in place.
                global_scores_.Sort(SortByRank);
            }
            if (callback_pendings_ == 0)
            {
                finish();
            }
        }
        else
        {
            // On error the stored list is emptied but kept. FAILED stays even if later replies
            // succeed, because finish only promotes PENDING.
            if (global_scores_ != null)
            {
                global_scores_.Clear();
            }
            StaticDbg.__LOG("Failed to get scores: " + e.Message);
            status_ = Status.FAILED;
            // finish still runs after a failure, so the caller's callback fires for the batch
            // whatever the outcome.
            if (callback_pendings_ == 0)
            {
                finish();
            }
        }
    }


    //---------------------------------------------------------------------
    private void FriendsLoadFinished(List<OKScore> scores, OKException e)
    {
        // Same counting and failure handling as GlobalLoadFinished, applied to friend_scores_.
        callback_pendings_ -= 1;
        StaticDbg.__LOG("FriendsLoadFinished for lb " + leaderboard_id_);
        if (e == null)
        {
            if (scores.Count > 0)
            {
                friend_scores_ = scores;
                friend_scores_.Sort(SortByRank);
            }
            if (callback_pendings_ == 0)
            {
                finish();
            }
        }
        else
        {
            if (friend_scores_ != null)
            {
                friend_scores_.Clear();
            }
            StaticDbg.__LOG("Failed to get scores: " + e.Message);
            status_ = Status.FAILED;
            if (callback_pendings_ == 0)
            {
                finish();
            }
        }
    }


    //---------------------------------------------------------------------
    private void UserScoreLoadFinished(OKScore score, OKException e)
    {
        callback_pendings_ -= 1;
        if (e == null)
        {
            // Store user (local user) score
            user_score_ = score;     
            // A null score without an exception is a successful "no score yet" answer and leaves
            // the status untouched.
            if (score == null) 
            { 
                StaticDbg.__LOG("No score found for user");
            }
            else 
            {
                StaticDbg.__LOG("Got user score: " + score.displayString + " with rank " + score.scoreRank); 
            }
        }
        else
        {
            user_score_ = null;
            StaticDbg.__LOG("Failed to get scores: " + e.Message);
            status_ = Status.FAILED;
        }
        if (callback_pendings_ == 0)
        {
            finish();
        }
    }


    //---------------------------------------------------------------------
    private void finish()
    {
        // Only PENDING becomes SUCCEEDED, so a FAILED set by any reply is what the caller sees.
        if (status_ == Status.PENDING)
        {
            status_ = Status.SUCCEEDED;
        }
        if (finished_cb_ != null)
        {
            // The callback receives the loader itself so it can read the lists, UserScore and
            // Finished.
            finished_cb_(this);
        }
    }
}



//#################################################################
public class OKLeaderboardDataPusher
{
    public delegate void UploadFinishCallback( OKLeaderboardDataPusher sender );
    /// <summary>
    /// Moves through IDLE, UPLOAD_PENDING and UPLOAD_FINISHED, then through USERSCORE_PENDING and
    /// USERSCORE_FINISHED only when a rank was requested.
    /// </summary>
    public enum State { IDLE, UPLOAD_PENDING, UPLOAD_FINISHED, USERSCORE_PENDING, USERSCORE_FINISHED };
    OKScore uploaded_score_;
    /// <summary>
    /// Both stay -1 until a rank lookup returns a score, which is why callers test UserRank &gt; 0.
    /// </summary>
    int userrank_ = -1;
    int userscore_ = -1;
    bool get_userrank_;
    State current_state_;
    UploadFinishCallback finished_;
    /// <summary>
    /// Reflects only the submit result, not the later rank lookup.
    /// </summary>
    bool success_;


    //---------------------------------------------------------------------
    public OKLeaderboardDataPusher ( OKScore score, bool get_userrank )
    {
        uploaded_score_ = score;
        get_userrank_ = get_userrank;
        current_state_ = State.IDLE;
    }


    //---------------------------------------------------------------------
    public OKScore UploadedScore
    {
        get { return uploaded_score_; }
    }


    //---------------------------------------------------------------------
    public State CurrentState
    {
        get { return current_state_; }
    }


    //---------------------------------------------------------------------
    public bool Success
    {
        get { return success_; }
    }


    //---------------------------------------------------------------------
    public int UserRank
    {
        get { return userrank_; }
    }


    //---------------------------------------------------------------------
    public int UserScore
    {
        get { return userscore_; }
    }


    //---------------------------------------------------------------------
    public void ExecuteUploadScoreAsync(UploadFinishCallback callback)
    {
        current_state_ = State.UPLOAD_PENDING;
        finished_ = callback;
        StaticDbg.__LOG("SubmitScoreNatively");
        // nativeUploadFinished runs when the submit answers.
        uploaded_score_.SubmitScoreNatively(nativeUploadFinished);
    }

    
    //---------------------------------------------------------------------
    private void nativeUploadFinished(bool success, string err)
    {
        success_ = success;
        if (success)
        {
            StaticDbg.__LOG("Score submitted successfully!");
        }
        else
        {
            StaticDbg.__LOG("Score did not submit. Error: " + err);
        }
        current_state_ = State.UPLOAD_FINISHED;
        // The rank lookup runs even after a failed submit, and the callback waits for it. Without
        // a rank request the callback fires right away.
        if (get_userrank_)
        { 
            getUserRank();
        }
        else if (finished_ != null)
        {
            finished_(this);
        }
    }


    //---------------------------------------------------------------------
    // If user doesn't have a top position in this ranking, we need to query for user' particular score
    private void getUserRank()
    {
        current_state_ = State.USERSCORE_PENDING;
        // A loader built with only the leaderboard id fetches the player's top score on the
        // leaderboard the score was submitted to.
        OKLeaderboardDataLoader loader = new OKLeaderboardDataLoader(uploaded_score_.LeaderboardID);
        loader.ExecuteGetUserScoreAsync(userScoreLoadFinished);
    }


    //---------------------------------------------------------------------
    private void userScoreLoadFinished(OKLeaderboardDataLoader loader)
    {
        // If no score comes back, or the lookup failed, rank and score stay at -1.
        current_state_ = State.USERSCORE_FINISHED;
        if (loader.UserScore != null)
        { 
            userrank_ = loader.UserScore.scoreRank;
            // scoreValue is truncated to int.
            userscore_ = (int)loader.UserScore.scoreValue;
        }
        if (finished_ != null)
        {
            finished_(this);
        }
    }
}
