/*
 * Runs the race itself as the parent of child states for watching, path choice, speed control,
 * rail and jump grab. It switches among them by setting the ExclusiveChild's switch_object_. On
 * enable it hooks callbacks into the ski controller: a branch choice opens the choose state, and a
 * rail section opens the rail state. Speed and landing points log a scored event through
 * SpeedSpline, and the end of the path moves the scene to the end-race state. ChosenPath advances
 * the feature counter and starts a fresh replay recording for each of the six features.
 */
using UnityEngine;

public class SkiPlayingState : CustomMonoBehaviour {
    
    private SkiController ski_controller_;
    private ExclusiveChild state_controller_;
    private SkiWatchPlayState watch_state_;
    private SkiPathChooseState choose_state_;
    private SkiSpeedControlState speed_state_;
    private RailControllState rail_state_;
    private JumpGrabState jump_grab_state_;
    private int feature_id_;
    public float flawless_momentum_cap_ = 0.8f;

    public Transform[] pauseable_states_;

    public TutorialBox final_tutorial_;

    MomentumSoundLevel sound_level_;

	void Awake ()
    {
        ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "start_race", 0, ComponentSingleton<AudioMixer>.Instance.race_start_vol_, false, 1.0f, 1.0f, SoundTools.OneShotOutput.DEFAULT );
        // Children are looked up once here. GetComponentInChildren with false skips inactive
        // objects, so these children must be active at Awake.
        state_controller_ = gameObject.GetComponent<ExclusiveChild>();
        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;
        watch_state_ = GetComponentInChildren<SkiWatchPlayState>( false );
        choose_state_ = GetComponentInChildren<SkiPathChooseState>( false );
        speed_state_ = GetComponentInChildren<SkiSpeedControlState>( false );
        rail_state_ = GetComponentInChildren<RailControllState>( false );
        jump_grab_state_ = GetComponentInChildren<JumpGrabState>( false );
	}
	
	void OnEnable ()
    {
        ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "start_race", 0, ComponentSingleton<AudioMixer>.Instance.race_start_vol_, false, 1.0f, 1.0f, SoundTools.OneShotOutput.DEFAULT );
        ComponentSingleton<MomentumSoundController>.Instance.reset();
        sound_level_ = MomentumSoundLevel.HOT;
        ski_controller_.enabled = true;
        ski_controller_.spline_follower_.addFinishedDelegate( this.FinishedPath );
        ski_controller_.addBranchChooseDelegate( this.ChooseSpline );
        ski_controller_.addBranchSpeedDelegate( this.SpeedSpline );
        ski_controller_.addRailControlDelegate( this.RailControl );
        watch_state_.control_bar_.setInitialState();
        feature_id_ = 0; //start at 1 for gui representation.
	}

    void OnDisable()
    {
        // Leaving the watch state as the target means the next enable starts by watching.
        state_controller_.switch_object_ = watch_state_.MyTransform; // this seems effin rediculous, but it works :)

        if( final_tutorial_ != null )
        {
            final_tutorial_.HideTutorial();
        }
    }

	// Update is called once per frame
	void Update ()
    {

        // Pause is offered only while the active child is one of pauseable_states_. The flag is
        // rewritten every frame.
        if( pauseable_states_ != null && ArrayUtil.ArrayContains<Transform>( pauseable_states_, state_controller_.CurrentTransform ) )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.is_pause_avaliable_ = true;
        }
        else
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.is_pause_avaliable_ = false; 
        }
	}

    void FinishedPath( SimpleSplineFollower spline_follower_ )
    {
        StaticDbg.__LOG( "FinishedPath" );
        if( ski_controller_.ski_recorder_ != null )
        {
            ski_controller_.ski_recorder_.stopRecording();
        }
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToEndRaceState();
    }

    void ChooseSpline( SkiController controller )
    {
        StaticDbg.__LOG( "ChooseSpline" );

        // After the sixth feature no further choice is offered: the recording is stopped and the
        // current child stays in place.
        if( feature_id_ >= 6 )
        {
            ski_controller_.ski_recorder_.stopRecording();
            return;
        }

        state_controller_.switch_object_ = choose_state_.MyTransform;
    }

    void RailControl( SkiController controller )
    {
        StaticDbg.__LOG( "RailControl" );
        state_controller_.switch_object_ = rail_state_.MyTransform;
        rail_state_.disableSpeedControlBtn();
    }

    void SpeedSpline( SkiController controller )
    {
        StaticDbg.__LOG( "SpeedSpline" );
        float evaluation = -1;
        bool register_event = true;
        SkiTrickDesc evaluation_trick = null;
        bool use_momentum_evaluation = false;
        // The active child decides what is scored: the speed-control bar, the rail balance, or,
        // for any other child, a jump landing that only updates the last entry. Evaluation stays
        // -1 when no trick is selected.
        if ( state_controller_.CurrentTransform == speed_state_.MyTransform )
        {
            evaluation_trick = speed_state_.controll_bar_.trick_controll_bar_.getCurrentTrick();
            evaluation = evaluation_trick == null ? -1 : speed_state_.getSpeedControlEvaluation();
            // Momentum is adjusted from the fourth feature on, or earlier for single-part tricks.
            // Rails always adjust it.
            if( feature_id_ >= 4 || ( evaluation_trick != null && !evaluation_trick.is_two_part_ ) )
            {
                use_momentum_evaluation = true;
            }
        }
        else if ( state_controller_.CurrentTransform == rail_state_.MyTransform )
        {
            evaluation_trick = rail_state_.speed_bar_.trick_controll_bar_.getCurrentTrick();
            evaluation = evaluation_trick == null ? -1 : rail_state_.getBalanceControlEvaluation();
            use_momentum_evaluation = true;
        }
        else
        {
            register_event = false;
            // a landing ends the jump: its grab goes to the entry logged at the take-off
            RaceProgressEntry jump_entry = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getLastEntry();
            if( jump_entry != null && jump_grab_state_.getGrabTime() > 0 )
            {
                jump_entry.grab_atempted_ = true;
                jump_entry.hit_grab_ = jump_grab_state_.hit_grab_;
                jump_entry.grab_error_ = ski_controller_.grab_factor_;
            }
        }

        SimpleSpline spline_to_sample = ski_controller_.spline_follower_.spline_sample_.Current.Spline;

        if( register_event )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.addEvent( feature_id_, evaluation_trick, evaluation, spline_to_sample, ski_controller_.getCurrentFeature(), ski_controller_.getCurrentFeatureSectionID() );
            
            // getLastEntry returns the entry just added, because addEvent made this feature
            // current.
            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getLastEntry().executed_momentum_ = ski_controller_.current_momentum_level_;
            if( state_controller_.CurrentTransform == rail_state_.MyTransform )
            {
                // Storing rail time as mod_time_ makes processVariation count the entry as
                // successful.
                ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getLastEntry().mod_time_ = rail_state_.rail_time_;
                StaticDbg.__LOG( " mode time set " + rail_state_.rail_time_);
            }

            string mood = string.Empty;

            SectionedMomentumLevel mlevel = ski_controller_.current_momentum_level_;

            if( use_momentum_evaluation && evaluation_trick )
            {
                sound_level_ = MomentumSoundLevel.HOT;
                // Above flawless_momentum_cap_ the factor m becomes 2m + 0.6, clamped to 1, so 0.1
                // becomes 0.8 and 0.3 becomes 1. Evaluations between 0 and the cap leave the
                // factor unchanged, and 0 or below resets it to 0.
                if( evaluation > flawless_momentum_cap_ )
                {
                    ski_controller_.momentum_factor_ = Mathf.Clamp01( ski_controller_.momentum_factor_ + ski_controller_.momentum_factor_ + 0.6f );
                    StaticDbg.__LOG( "" + ski_controller_.momentum_factor_);
                }
                else if( evaluation <= 0 )
                {
                    mood = "Fail";
                    ski_controller_.momentum_factor_ = 0;
                    sound_level_ = MomentumSoundLevel.HOT;
                }


                // The level derived from the new factor decides the mood and the sound level. For
                // LOW, MED or HIGH it replaces the Fail mood set above.
                mlevel = ski_controller_.getCurrentFeature().getLevelFromFactor( ski_controller_.momentum_factor_ );

                if( mlevel == SectionedMomentumLevel.LOW )
                {
                    mood = "Hot";
                    sound_level_ = MomentumSoundLevel.HOT;
                }

                if( mlevel == SectionedMomentumLevel.MED )
                {
                    mood = "Cool";
                    sound_level_ = MomentumSoundLevel.COOL;
                }

                if( mlevel == SectionedMomentumLevel.HIGH )
                {
                    mood = "Yours";
                    sound_level_ = MomentumSoundLevel.YOURS;
                }
            }

            watch_state_.setEvaluation( evaluation, mood, sound_level_, mlevel );
        }
        else if( feature_id_ == 6 )
        {
            watch_state_.control_bar_.MyGameObject.SetActive( false );
            if ( ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && final_tutorial_ != null )
            {
                final_tutorial_.ShowTutorial();
            }
        }

        // Every outcome returns control to the watch state.
        state_controller_.switch_object_ = watch_state_.MyTransform;
    }

    public void ChosenPath()
    {
        StaticDbg.__LOG( "ChosenPath" );
        // The counter is incremented before anything is logged, so the first feature's events use
        // id 1.
        feature_id_ = feature_id_ + 1;

        state_controller_.switch_object_ = speed_state_.MyTransform;

        StaticDbg.__LOG( " set recorder" );
        ski_controller_.setSectionID( ski_controller_.spline_follower_.branch_choice_ );
        ski_controller_.ski_recorder_.stopRecording();
        // Only features 1 to 6 get a new buffer, and each buffer is handed to race progress so
        // every feature keeps its own replay. Beyond six the recorder is only stopped.
        if ( feature_id_ <= 6 ) 
        {
            ski_controller_.ski_recorder_.setBuffer( new ReplacementSampleSkiRecorder() );
            ski_controller_.ski_recorder_.setHeader( ski_controller_.Follower.last_section_prec_, ski_controller_.Follower.spline_sample_, ski_controller_.Follower.branch_choice_ );
            ski_controller_.ski_recorder_.beginRecording();

            ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.setFeatureRecording( feature_id_, ski_controller_.ski_recorder_.getSampleRecorder() );
        }
    }
}
