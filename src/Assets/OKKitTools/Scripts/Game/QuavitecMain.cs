/*
 * Root singleton of the ski game. It finds the menu and race scenes among the active children of
 * its ExclusiveChild, switches between them, sets the frame rate and makes sure a Localization
 * component exists. At Awake it starts a callback chain: platform authentication, then achievement
 * definitions, then achievement status from AchievementManager. Award marks a local achievement
 * completed once, reports it and queues a menu message. Upload and download results held by
 * com_mgr_ of Leaderboard.Instance become medal and ranking achievements, and a static flag set by
 * EvaluateRankingsAchivements defers that work to the next Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// This is the big brother
public class QuavitecMain : ComponentSingleton<QuavitecMain>
{
    /// <summary>
    /// Cached by SceneController on first use.
    /// </summary>
    ExclusiveChild scene_controller_;

    SkiMenuSceneState   menu_scene_;
    SkiRaceGameScene    game_scene_;

    //---------------------------------------------------------------------
    public ExclusiveChild SceneController
    {
        get { 
            if (!scene_controller_)
            {
                scene_controller_ = GetComponent<ExclusiveChild>();
            }
            return scene_controller_;
        }
    }


    //---------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        // With includeInactive false only active children are found, so both scenes must be active
        // when Awake runs or these fields stay null.
        menu_scene_ = SceneController.GetComponentInChildren<SkiMenuSceneState>(false);
        game_scene_ = SceneController.GetComponentInChildren<SkiRaceGameScene>(false);
        AuthenticateUser();

        Application.targetFrameRate = 30;

        if (Localization.instance == null)
        {
            gameObject.AddComponent<Localization>();
        }
    }


    // static pending, to sync medals and rankings evaluation
    static bool evaluate_EvaluateRankingsAchivements = false;

    //---------------------------------------------------------------------
    private void Update()
    {
        // A request set by EvaluateRankingsAchivements is served on the next frame, and several
        // requests in one frame lead to a single evaluation.
        if (QuavitecMain.evaluate_EvaluateRankingsAchivements)
        { 
            EvaluateRankingsAchivementsImpl();
        }
    }


    #region Scene management
    //---------------------------------------------------------------------
    public void moveToMenuScene()
    {
        // Scene changes go through the controller's switch_object_ field.
        SceneController.switch_object_ = menu_scene_.transform;
    }


    //---------------------------------------------------------------------
    public void moveToGameScene()
    {
        // If the rider setup panel is showing, it first moves to its progress-rewards step, and
        // then the race scene is selected.
        if (menu_scene_.RiderSetupState != null &&
            menu_scene_.RiderSetupState.gameObject.activeInHierarchy)
        {
            menu_scene_.RiderSetupState.moveToProgressRewards();
        }
        SceneController.switch_object_ = game_scene_.transform;
    }


    //---------------------------------------------------------------------
    public void SetMedalAward( int rank )
    {
        if (menu_scene_)
        {
            menu_scene_.notifyMedal(rank);
        }
    }


    //---------------------------------------------------------------------
    // award local achievements
    public void Award(AchievementIDs achievement_ref)
    {
        StaticDbg.__LOG("Award " + achievement_ref);
        AchievementDesc desc = achivements_[ArrayUtil.clampLength((int)achievement_ref, achivements_.Length)];
        // Completed makes repeated awards do nothing, so each achievement is reported and
        // announced only the first time.
        if (desc.Completed)
        {
            return;
        }
        desc.Completed = true;
        if (AchievementManager.Instance)
        {
            AchievementManager.Instance.ReportAchievementDone(desc.name, true);
        }
        menu_scene_.notifyAchivement(desc);
    }

    //---------------------------------------------------------------------
    public void processPathUnlocks()
    {
        // Every descriptor gets processUnlock, whether or not it is completed.
        for(int i=0; i<achivements_.Length; ++i)
        {
            AchievementDesc desc = achivements_[i];
            desc.processUnlock();
        }
    }
    #endregion Scene management


    #region Authentication
    // Authentication on OpenKit, platform services etc
    public bool force_tutorial_;

    //---------------------------------------------------------------------
    public void AuthenticateUser()
    {
        // A Platform object is created only when none exists, and it is parented under the same
        // parent as the Localization object.
        if (Platform.Instance == null)
        {
            StaticDbg.__LOG("creating platform obj");
            GameObject platform_obj = new GameObject("Platform");
            platform_obj.AddComponent<Platform>();
            // if outside prefab parent to the scene
            platform_obj.transform.parent = Localization.instance.transform.parent;
        }
        // AuthenticationFinished is the first step of the achievement setup chain.
        Platform.Instance.AuthenticateUser(AuthenticationFinished);
    }


    //---------------------------------------------------------------------
    private void AuthenticationFinished(bool success)
    {
        StaticDbg.__LOG("AuthenticationFinished " + success);
        // Definitions are fetched only after a successful login and only if not fetched before;
        // AchievementQueryFinished then loads the status.
        if (success && !AchievementManager.Instance.FetchedAchievementDefinition)
        { 
            AchievementManager.Instance.FetchAchievementData(AchievementQueryFinished);
        }
    }

    //---------------------------------------------------------------------
    private void AchievementQueryFinished(bool success)
    {
        StaticDbg.__LOG("AchievementQueryFinished " + success);
        // Status is requested only after the definitions arrived, and only if it was not fetched
        // before.
        if (success && !AchievementManager.Instance.FetchedAchievementStatus)
        { 
            AchievementManager.Instance.UpdateAchievementStatus();
        }
    }
    #endregion Authentication


    #region Achievements
    //---------------------------------------------------------------------
    public AchievementDesc[] achivements_;


    /// <summary>
    /// Only sets the flag; the evaluation itself runs from Update on the live QuavitecMain
    /// instance.
    /// </summary>
    public static void EvaluateRankingsAchivements()
    {
        QuavitecMain.evaluate_EvaluateRankingsAchivements = true;
    }


    //---------------------------------------------------------------------
    public void EvaluateRankingsAchivementsImpl()
    {
        // Cleared at the start, so each request leads to one run.
        QuavitecMain.evaluate_EvaluateRankingsAchivements = false;

        // Without com_mgr_ there are no results to evaluate, and the request is dropped rather
        // than kept for later.
        if (!Leaderboard.Instance.com_mgr_)
        { 
            return;
        }

        // UserRank > 0 means the rank lookup after the upload found a score; the -1 default fails
        // this test.
        if (Leaderboard.Instance.com_mgr_.GlobalUpload != null && 
            Leaderboard.Instance.com_mgr_.GlobalUpload.UserRank > 0)
        {
            // We uploaded and we have a valid ranking in the global lobby
            QuavitecMain.processMedalAchivement(     
                Leaderboard.Instance.com_mgr_.GlobalUpload.UploadedScore,
                Leaderboard.Instance.com_mgr_.GlobalUpload.UserRank,
                Leaderboard.Instance.com_mgr_.GlobalUpload.UserScore      );

            QuavitecMain.processGlobal1000Achivement(  Leaderboard.Instance.com_mgr_.GlobalUpload.UserRank);

            // Friend achievements use the friends' entries from the global download, not the
            // Facebook friend count.
            if (Leaderboard.Instance.com_mgr_.GlobalDownload.FriendScores != null && 
                Leaderboard.Instance.com_mgr_.GlobalDownload.FriendScores.Count > 0)
            {
                QuavitecMain.processBestOfFriendsAchivement(Leaderboard.Instance.com_mgr_.GlobalDownload.FriendScores,
                                                         Leaderboard.Instance.com_mgr_.GlobalUpload.UserRank    );

                QuavitecMain.processNumberOfFriendsAchivement(Leaderboard.Instance.com_mgr_.GlobalDownload.FriendScores.Count);
            }
        }
        
        if (Leaderboard.Instance.com_mgr_.CountryUpload != null && 
            Leaderboard.Instance.com_mgr_.CountryUpload.UserRank > 0)
        {
            // The country rank only feeds the national top-100 achievement; no medal comes from
            // it.
            QuavitecMain.processNational100Achivement(Leaderboard.Instance.com_mgr_.CountryUpload.UserRank);
        }
    }


    //---------------------------------------------------------------------
    private static void processMedalAchivement(OpenKit.OKScore uploaded_ok_score, int ranking, int score_download)
    {
        // check if this score is the latest uploaded
        if (SkiRaceGameScene.Instance != null && 
            uploaded_ok_score != null &&
            SkiRaceGameScene.Instance.race_pregress_.uploaded_score_ != 0f &&
            SkiRaceGameScene.Instance.race_pregress_.upload_time_stamp_ != 0f &&
            score_download - SkiRaceGameScene.Instance.race_pregress_.uploaded_score_ * 1000f < 1f)
        {
            // Reached only while this race's upload is still unevaluated: uploaded_score_ and
            // upload_time_stamp_ are nonzero, and the downloaded score minus uploaded_score_ times
            // 1000 is below 1. Example: uploaded_score_ 12.345 scales to 12345, and a downloaded
            // 12345 gives 0, which passes.
            StaticDbg.__LOG("*******" + uploaded_ok_score.scoreValue + " " + SkiRaceGameScene.Instance.race_pregress_.uploaded_score_ * 1000f + " " + score_download + " Vs " + uploaded_ok_score.scoreValue);
            if (ranking <= 3)
            {
                QuavitecMain.Instance.SetMedalAward(ranking);
                // Zeroing the time stamp fails the check above on later evaluations, so the medal
                // popup appears once per upload.
                SkiRaceGameScene.Instance.race_pregress_.upload_time_stamp_ = 0f;
            }
        }
        // The Medal achievement needs only a top-3 rank, whether or not the score is the latest
        // upload; Award ignores repeats.
        if (ranking <= 3)
        {
            QuavitecMain.Instance.Award(AchievementIDs.Medal);
        }
    }


    //---------------------------------------------------------------------
    private static void processGlobal1000Achivement(int ranking)
    {
        // Ranks 1 to 1000 qualify; the caller has already excluded ranks of 0 or less.
        if (ranking <= 1000)
        {
            QuavitecMain.Instance.Award(AchievementIDs.Global1000);
        }
    }


    //---------------------------------------------------------------------
    private static void processNational100Achivement(int ranking)
    {
        // Ranks 1 to 100 on the country leaderboard qualify.
        if (ranking <= 100)
        {
            QuavitecMain.Instance.Award(AchievementIDs.National100);
        }
    }


    //---------------------------------------------------------------------
    private static void processBestOfFriendsAchivement( List<OpenKit.OKScore> friends_scores, int my_ranking)
    {
        if (friends_scores.Count < 1)
        { 
            return;
        }
        for(int i=0; i<friends_scores.Count; ++i)
        {
            // Any friend ranked strictly better disqualifies the player, while ties still count.
            // Example: my rank 7 with friends at 7 and 12 awards; a friend at 5 does not.
            if (friends_scores[i].scoreRank < my_ranking)
            {
                return;
            }
        }
        QuavitecMain.Instance.Award(AchievementIDs.TopFriends);
    }


    //---------------------------------------------------------------------
    private static void processNumberOfFriendsAchivement(int friends_num)
    {
        // Counts friend entries on the leaderboard: 10 entries award, 9 do not.
        if (friends_num >= 10)
        {
            QuavitecMain.Instance.Award(AchievementIDs.With10Friends);
        }
    }
    #endregion Achievements
}
