/*
 * Fills the results screen when enabled: it freezes the skier and shows the uploaded score, player
 * name, flag and grades over feature IDs 1 to 6, then plays intro tweens and a reward sound.
 * Update waits up to about ten seconds for leaderboard data, then evaluateRanking fills the
 * global, country and friend ranks once. RestartEvent grants achievements once per visit, clears
 * the upload record and restarts the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkiResultState : CustomMonoBehaviour
{
    public SkiAnimationDesc endrace_animation_queue_ = null;

    public UILabel label_name_ = null;
    public UILabel label_total_score = null;
    public UISprite spr_flag_ = null;
    public UILabel global_rank_ = null;
    public UILabel country_rank_ = null;

    public RankingEntry[] friend_rankings_ = null;
    public TrickResultFeature trick_difficulty_ = null;
    public TrickResultFeature trick_execution_ = null;
    public TrickResultFeature trick_variation_ = null;

    public TweenAlpha alpha_ = null;
    public TweenScale scaler_ = null;

    public GameObject continue_button_ = null;

    public GameObject[] states_ = null;

    private float state_time_ = 0;

    private bool ranking_shown_ = true;
    private bool ranking_evaluated_ = false;
    private bool restart_prepared_ = false;

    void OnEnable()
    {
        ranking_evaluated_ = false;
        ranking_shown_ = false;
        restart_prepared_ = false;
        NGUITools.SetActive( states_[0], true);
        NGUITools.SetActive( states_[1], false);
        continue_button_.SetActive( false );
        // With an uploaded score, state_time_ starts at 9, so the ten-second wait in Update ends
        // about one second after enabling; otherwise it starts at 0.
        state_time_ = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.upload_time_stamp_ != 0f ? 9 : 0;

        ComponentSingleton<JukeboxPlayer>.Instance.stopMusicDucking();
        ComponentSingleton<EndSceneSetup>.Instance.setEndScene();

        if( Camera.main )
            Camera.main.fieldOfView = 35;
        // The screens, continue button and end scene are set before this check, so an empty race
        // shows the layout with labels, cards and rankings left as they were.
        if (ComponentSingleton<SkiRaceGameScene>.Instance == null ||
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.NumEntries == 0)
            return;

        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setAnimSpeed( 0f );
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.enabled = false;

        float difficulty = 0f, execution = 0f, variation = 0f;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getFeatureGradeValues(
                            out difficulty, out execution, out variation, new int[]{1,2,3,4,5,6} );
        float total_score =
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.uploaded_score_;

        // Example: a score of 12345.6 rounds to 12346 before formatting and gets the localised
        // points suffix.
        label_total_score.text = UIUtil.GetFormattedNumber(Mathf.RoundToInt( total_score )) + " " + Localization.instance.Get( "MENU_RESULT_POINTS" );

        label_name_.text = UIUtil.TruncateString( ComponentSingleton<Leaderboard>.Instance.GetUserNick(), 12 );

        spr_flag_.spriteName = ComponentSingleton<Leaderboard>.Instance.SelectedCountryId;

        trick_difficulty_.SetValue( difficulty * 10f );
        trick_execution_.SetValue( execution * 10f);
        trick_variation_.SetValue( variation * 10f);

        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.resetAnim();
        if( endrace_animation_queue_ )
            endrace_animation_queue_.setParamValue(
                ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.animation_controller_, 1 );

        // Rows after the first are clones that evaluateRanking made on an earlier visit. They are
        // destroyed here, and the loop stops at the first empty slot, leaving row 0 as the
        // template.
        for( int i = 1; i < friend_rankings_.Length && friend_rankings_[i] != null; ++i ) {
            Destroy( friend_rankings_[i].gameObject );
            friend_rankings_[i] = null;
        }

        if( alpha_ != null ) {
            alpha_.Reset();
            alpha_.Play( true );
        }

        if( scaler_ != null ) {
            scaler_.Reset();
            scaler_.Play( true );
        }

        ComponentSingleton<SoundTools>.Instance.playSoundOneShot(
            "reward", 0, ComponentSingleton<AudioMixer>.Instance.reward_vol_, false, 0.98f, 1.02f );
    }

    void OnDisable()
    {
        if( ComponentSingleton<EndSceneSetup>.Instance != null )
            ComponentSingleton<EndSceneSetup>.Instance.resetEndScene();
    }

    void Update()
    {
        if( ranking_evaluated_ )
            return;
        state_time_ += Time.deltaTime;

        // Ranks are evaluated when more than 10 s have passed since the upload stamp (with a stamp
        // of 0, once Time.time exceeds 10), when state_time_ passes 10, or at once if the player
        // is not in the fully logged-in community state.
        if( Time.time - ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.upload_time_stamp_ > 10f ||
            state_time_ > 10f ||
            ComponentSingleton<Leaderboard>.Instance.com_mgr_.OKState != CommunityManager.OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB
            )
        {
            evaluateRanking();
        }
    }

    private void RestartEvent()
    {
        // restart_prepared_ makes the achievements and the cleared upload record happen once per
        // visit; the scene restart runs every time.
        if( restart_prepared_ == false )
        {
            restart_prepared_ = true;
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.upload_time_stamp_ = 0f;
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.uploaded_score_ = 0f;
            processPlayableAchivementAwards();
        }

        ComponentSingleton<SkiRaceGameScene>.Instance.RestartScene();
    }

    private void rankingFinished()
    {
        ComponentSingleton<SkiRaceGameScene>.Instance.RestartScene();
    }

    private void ShowReplay()
    {
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToReplayState();
    }

    private void processPlayableAchivementAwards()
    {
        List<RaceProgressEntry> entries_ = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getListOfEntriesForFeatureID(
                                new int[] { 1, 2, 3, 4, 5, 6 } );

        List<RaceProgressEntry> entries_bair = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getListOfEntriesForFeatureID(
                                new int[] { 4, 5, 6 } );

        bool all_features_ = HasHitEveryFeature( ref entries_ );
        bool all_switch_points_hit_ = HasHitEverySwitch( ref entries_ );
        bool allBair_low = HasHitEveryBAirLow( ref entries_bair );

        float difficulty = 0f, execution = 0f, variation = 0f;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getFeatureGradeValues(
                            out difficulty, out execution, out variation, new int[]{1,2,3,4,5,6} );

        float difficulty2 = 0f, execution2 = 0f, variation2 = 0f;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getFeatureGradeValues(
                            out difficulty2, out execution2, out variation2, new int[]{1,2,3,4,5,6} );

        float difficulty3 = 0f, execution3 = 0f, variation3 = 0f;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getFeatureGradeValues(
                            out difficulty3, out execution3, out variation3, new int[]{1,2,3,4,5,6} );

        // Grades are scaled by ten, so an award needs 0.9 or more across IDs 1 to 6. The two
        // variation awards also depend on chosen_fixed_path_ being 2 or 1.
        if (execution*10f >= 9.0f) {
            ComponentSingleton<QuavitecMain>.Instance.Award(AchievementIDs.All9Execution);
        }
        if (difficulty*10.0f >= 9.0f) {
            ComponentSingleton<QuavitecMain>.Instance.Award( AchievementIDs.All9Dificulty );
        }
        if( all_features_ ) {
            ComponentSingleton<QuavitecMain>.Instance.Award(AchievementIDs.AllFeatures);
        }

        if (variation2 * 10 >= 9 && ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ == 2) {
            ComponentSingleton<QuavitecMain>.Instance.Award(AchievementIDs.JibAVariation);
        }
        if (variation2 * 10 >= 9 && ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ == 1)
        {
            ComponentSingleton<QuavitecMain>.Instance.Award(AchievementIDs.JibBVariation);
        }
        if (allBair_low) {
            ComponentSingleton<QuavitecMain>.Instance.Award(AchievementIDs.MinBAir);
        }
    }

    private bool HasHitEverySwitch( ref List<RaceProgressEntry> entries )
    {
        for( int i = 0; i < entries.Count; ++i )
            if( !entries[i].switched_ ) return false;
        // An empty list returns false, so a race with no entries never counts as hitting every
        // switch.
        return entries.Count > 0;
    }

    private bool HasHitEveryFeature( ref List<RaceProgressEntry> entries )
    {
        for( int i = 0; i < entries.Count; ++i )
            if( entries[i].evaluation_factor_ <= 0f ) return false;
        return entries.Count > 0;
    }

    private bool HasHitEveryBAirLow( ref List<RaceProgressEntry> entries )
    {
        for( int i = 0; i < entries.Count; ++i )
            if( entries[i].trick_desc_ == null || entries[i].getExecution() <= 0f ||
                entries[i].feature_desc_.getTrickList(entries[i].section_id_, entries[i].executed_momentum_, false)
                   .getTrick( 0 ) != entries[i].trick_desc_ ) return false;
        return entries.Count > 0;
    }

    private void evaluateRanking()
    {
        ranking_evaluated_ = true;
        // The continue button appears whether or not ranks can be shown.
        continue_button_.SetActive( true );
        if( ComponentSingleton<Leaderboard>.Instance == null ||
            ComponentSingleton<Leaderboard>.Instance.com_mgr_ == null )
        {
            ranking_shown_ = true;
            return;
        }

        CommunityManager com_mgr = ComponentSingleton<Leaderboard>.Instance.com_mgr_;
        // Without a global upload, or with a negative rank, the rank labels keep their old text
        // and no friend rows are built.
        if( com_mgr.GlobalUpload == null || com_mgr.GlobalUpload.UserRank < 0 )
        {
            ranking_shown_ = true;
            return;
        }
        global_rank_.text = UIUtil.ConvertRankToString( com_mgr.GlobalUpload.UserRank );
        country_rank_.text = UIUtil.ConvertRankToString( com_mgr.CountryUpload.UserRank );

        // the friends ranked around the player, a row each made from the first row
        List<OpenKit.OKScore> friends = ComponentSingleton<Leaderboard>.Instance.FriendScores ?? new List<OpenKit.OKScore>();
        // below is the index of the first friend scoring under the player's uploaded score, or -1
        // if there is none.
        int below = friends.FindIndex( score => score.scoreValue < com_mgr.GlobalUpload.UserScore );
        // The window of rows is centred on that index and kept inside the list. Example: 10
        // friends, 5 rows and below 3 give 3 - 2 = 1, so friends 1 to 5 are shown. With 3 friends
        // and no lower score, 3 - 2 = 1 is clamped to 0, and rows 3 and 4 get null.
        int first = Mathf.Clamp( ( below < 0 ? friends.Count : below ) - friend_rankings_.Length / 2, 0, Mathf.Max( 0, friends.Count - friend_rankings_.Length ) );
        for( int i = 0; i < friend_rankings_.Length; ++i ) {
            if( i > 0 ) {
                // Each clone of row 0 goes under the same parent, 44 units below the previous row.
                friend_rankings_[i] = Instantiate( friend_rankings_[0] ) as RankingEntry;
                Transform t = friend_rankings_[i].transform;
                t.parent = friend_rankings_[0].transform.parent;
                t.localPosition = friend_rankings_[0].transform.localPosition - new Vector3( 0, 44 * i, 0 );
            }
            friend_rankings_[i].Init( first + i < friends.Count ? friends[ first + i ] : null, 12 );
        }
    }

    private void showRanking()
    {
        // Swaps the two screen groups set up in OnEnable so that the second one shows.
        ranking_shown_ = true;
        NGUITools.SetActive( states_[1], true);
        NGUITools.SetActive( states_[0], false);
    }
}
