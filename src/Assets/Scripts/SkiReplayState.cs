/*
 * Replays a race's recorded runs one feature at a time, taking feature IDs 1 to 6 in order. For
 * each ID that has progress entries, it loads the stored recording into the ski recorder, plays it
 * back and shows that feature's difficulty, execution and variation cards. It advances when the
 * recording stops or max_replay_time_ elapses. It goes to results after ID 6 or at the first ID
 * with no entries, and Skip jumps there directly.
 */
using UnityEngine;

public class SkiReplayState : CustomMonoBehaviour
{
    private SkiController ski_controller_ = null;
    public float max_replay_time_ = 60f;
    private int replay_id_ = 0;
    private int sub_id_ = 0;

    private RaceProgressEntry[] current_result_entry_ = null;

    public TrickResultFeature feature_difficulty_ = null;
    public TrickResultFeature feature_execution_ = null;
    public TrickResultFeature feature_variation_ = null;

    private float replay_time_ = 0f;

    void OnEnable()
    {
        ComponentSingleton<JukeboxPlayer>.Instance.stopMusicDucking();

        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;
        ski_controller_.enabled = true;

        replay_time_ = 0f;
        // Reset to 0 so the nextReplay call below starts at ID 1.
        replay_id_ = 0;
        nextReplay();
        ski_controller_.addBranchSpeedDelegate( this.SpeedBranched );

        sub_id_ = 0;

        // Every subscription made here is removed in OnDisable, so re-enabling does not stack
        // handlers.
        ski_controller_.ski_recorder_.on_recording_stoped_.addDelegate( this.onRecorderStop );
        ski_controller_.resetAnim();
    }

    void OnDisable()
    {
        ski_controller_.ski_recorder_.on_recording_stoped_.removeDelegate( this.onRecorderStop );
        ski_controller_.removeBranchSpeedDelegate( this.SpeedBranched );
        ski_controller_.resetAnim();
        if( ski_controller_.ski_recorder_ )
            ski_controller_.ski_recorder_.stopRecording();
    }

    void Update()
    {
        replay_time_ += Time.deltaTime;

        // Each replay gets max_replay_time_ seconds of game time before the next is forced;
        // setReplay resets the timer.
        if( replay_time_ > max_replay_time_ )
            nextReplay();
    }

    void Skip()
    {
        if( ski_controller_.spline_follower_.cam_current )
            ski_controller_.spline_follower_.UpdateSUPERMEGAAWSOMECAM( ski_controller_.spline_follower_.cam_current.transform.parent.gameObject, false );
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToResultsState();
    }

    private void nextReplay()
    {
        ++replay_id_;
        current_result_entry_ =
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getAllEntriesForFeatureID( replay_id_ );
        // Example: with entries for IDs 1 and 2 only, both play, then ID 3 finds no entries and
        // the state ends. Even with entries, ID 7 ends it.
        if( current_result_entry_ == null || current_result_entry_.Length <= 0 || replay_id_ > 6 )
            endReplayState();
        else
            setReplay();
    }

    private void setReplay()
    {
        ReplacementSampleSkiRecorder recorder_data = ComponentSingleton<SkiRaceGameScene>.Instance.
                                                            race_pregress_.getFeature( replay_id_-1 ).replay_data_;
        // Missing data skips to the next ID. The recursion is bounded because each call raises
        // replay_id_ and stops past 6.
        if( recorder_data == null ) {
            StaticDbg.__LOG( " no recorder_data " );
            nextReplay();
            return;
        }

        SkiRecorderSampleHeader header = recorder_data.sample_header_;
        if( header == null ) {
            StaticDbg.__LOG( " no header data " + recorder_data.BufferSize );
            nextReplay();
            return;
        }

        // The follower is put on the header's spline and branch before playback. The spline sample
        // and section progress are restored after ResetSkiController so that the reset does not
        // override them.
        ski_controller_.spline_follower_.target_spline_ = header.current_.Spline;
        ski_controller_.spline_follower_.branch_choice_ = header.initial_branch_choice_;
        ski_controller_.ski_recorder_.setBuffer( recorder_data );
        ski_controller_.ski_recorder_.playBackRecording();
        ski_controller_.ResetSkiController();

        ski_controller_.spline_follower_.spline_sample_.init( header.current_ );
        ski_controller_.spline_follower_.last_section_prec_ = header.current_factor_;

        float difficulty = 0f, execution = 0f, variation = 0f;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getFeatureGradeValues(
                            out difficulty, out execution, out variation, new int[]{replay_id_} );

        // Grades are scaled by ten, so a difficulty of 0.85 reaches SetValue as 8.5.
        feature_difficulty_.SetValue( difficulty * 10f );
        feature_execution_.SetValue( execution * 10 );
        feature_variation_.SetValue( variation * 10 );

        replay_time_ = 0f;

        CameraFade.StartAlphaFade( Color.black, true, 0.66f, 0.0f );
        startCardAnimation();
    }

    private void endReplayState()
    {
        ski_controller_.spline_follower_.UpdateSUPERMEGAAWSOMECAM( null, false );
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToResultsState();
    }

    private SimpleSpline getFirstResultSpline()
    {
        return current_result_entry_[0].replay_spline_;
    }

    private SimpleSpline getLastResultSpline()
    {
        return current_result_entry_[current_result_entry_.Length-1].replay_spline_;
    }

    private void SpeedBranched( SkiController controller )
    {
        ++sub_id_;
    }

    public void onRecorderStop( SkiRecorder recorder )
    {
        nextReplay();
    }

    private void startCardAnimation(  )
    {
            // Each card is cleared before ShowPanel so its animation starts over for every
            // feature.
            feature_difficulty_.ClearPanel();
            feature_execution_.ClearPanel();
            feature_variation_.ClearPanel();
            feature_difficulty_.ShowPanel( null );
            feature_execution_.ShowPanel( null );
            feature_variation_.ShowPanel( null );
    }
}
