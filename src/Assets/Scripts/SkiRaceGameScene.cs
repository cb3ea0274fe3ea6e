/*
 * Singleton hub for a race scene: it holds the race settings and the current RaceProgress, and
 * finds its state objects under an ExclusiveChild controller at Awake. Its moveTo methods switch
 * between intro, playing, replay, results and race end. Pause is instead layered on top by adding
 * the paused state to the controller's always_on_top_ list. Restarts replace the progress with a
 * fresh RaceProgress, reset the skier animation and return to the intro.
 */
using UnityEngine;

public class SkiRaceGameScene : ComponentSingleton<SkiRaceGameScene>
{
    public GameObject marker_prefab_;
    public SkiController ski_controller_;

    // race_data:
    public bool use_perfect_trick_speed_ = false;

    public bool AllPathsEnabled = false;

    public FeatureDesc[] features_ = null;

    public RaceProgress race_pregress_ = new RaceProgress();

    public float trick_time_threshold_ = 2f;
    public float starting_momentum_ = 0.5f;

    public int variation_count_ = 4;

    public bool use_seperated_scoring_ = true;
    public bool tutorial_enabled_ = true;

    public float variation_weight_ = 1000f;
    public float execution_weight_ = 1000f;
    public float dificulty_weight_ = 1000f;

    public bool use_single_path_choice_ = true;
    public bool enable_random_trick_choice_ = true;
    public int chosen_fixed_path_ = -1;

    private ExclusiveChild scene_controller_;

    // states:
    private SkiIntroState intro_state_ = null;
    private SkiPlayingState play_state_ = null;
    private SkiResultState result_state_ = null;
    private SkiReplayState replay_state_ = null;
    private PausedState paused_state_ = null;
    private RaceEnd race_end_state_ = null;

    // pausing:
    public bool is_pause_avaliable_ = false;

    private IgnoreTimeScale cached_time_ = null;
	/// <summary>
	/// Fetched on first use; the Unity object test also fetches it again if the cached component
	/// was destroyed.
	/// </summary>
	public IgnoreTimeScale RealTime
	{
		get {
            if( !cached_time_ )
                cached_time_ = GetComponent<IgnoreTimeScale>();
            return cached_time_;
        }
	}

    public ExclusiveChild SceneController
    {
        get {
            if( !scene_controller_ )
                scene_controller_ = GetComponent<ExclusiveChild>();
            return scene_controller_;
        }
    }

    public override void Awake()
    {
        base.Awake();
        if( ski_controller_ == null ) {
            Debug.LogError( "set ski_controller_ in SkiRaceGameScene<" + name + ">" );
        }

        // GetComponentInChildren with false skips inactive objects, so each state object must be
        // active when Awake runs or its field stays null.
        intro_state_ = SceneController.GetComponentInChildren<SkiIntroState>( false );
        play_state_ = SceneController.GetComponentInChildren<SkiPlayingState>( false );
        result_state_ = SceneController.GetComponentInChildren<SkiResultState>( false );
        replay_state_ = SceneController.GetComponentInChildren<SkiReplayState>( false );
        paused_state_ = SceneController.GetComponentInChildren<PausedState>( false );
        race_end_state_ = SceneController.GetComponentInChildren<RaceEnd>( false );
    }

    private void OnEnable()
    {
        if( ComponentSingleton<QuavitecMain>.Instance ) ComponentSingleton<QuavitecMain>.Instance.processPathUnlocks();
    }

    void Update()
    {
        // Real-time access is refreshed every frame except while the pause overlay is active.
        if( !paused_state_.MyGameObject.activeInHierarchy )
        {
            RealTime.updateAccess();
        }
        // Pausing is allowed only while the playing state is current; this class only ever clears
        // the flag.
        if( scene_controller_.CurrentTransform != play_state_.transform )
            is_pause_avaliable_ = false;
    }

    public void RestartScene()
    {
        race_pregress_ = new RaceProgress();
        ski_controller_.resetAnim();
        moveToIntroState();
        // Unlike RestartPlayScene, this also sends the game back to the menu scene.
        ComponentSingleton<QuavitecMain>.Instance.moveToMenuScene();
    }

    public void RestartPlayScene()
    {
        race_pregress_ = new RaceProgress();
        ski_controller_.resetAnim();
        moveToIntroState();
    }

    public void moveToReplayState()
    {
        // These switches are requested by assigning switch_object_; only the intro uses
        // setChildActive.
        SceneController.switch_object_ = replay_state_.MyTransform;
    }

    public void moveToResultsState()
    {
        SceneController.switch_object_ = result_state_.MyTransform;
    }

    public void moveToEndRaceState()
    {
        SceneController.switch_object_ = race_end_state_.MyTransform;
    }

    public void moveToPlayingState()
    {
        SceneController.switch_object_ = play_state_.MyTransform;
    }

    public void moveToIntroState()
    {
        SceneController.setChildActive( intro_state_.MyTransform );
    }

    public void moveToPausedState()
    {
        ComponentSingleton<SoundTools>.Instance.pauseSoundEffects( true );

        // The paused state is kept on top of the current child instead of being assigned to
        // switch_object_.
        ArrayUtil.ArrayAdd( ref SceneController.always_on_top_, paused_state_.MyTransform );

        paused_state_.MyGameObject.SetActive( true );
    }

    public void moveFromPausedState()
    {
        ComponentSingleton<SoundTools>.Instance.pauseSoundEffects( false );

        // A list of one entry or fewer is set to null rather than removed from.
        if( SceneController.always_on_top_ != null && SceneController.always_on_top_.Length <= 1 )
            SceneController.always_on_top_ = null;
        else
            ArrayUtil.ArrayRemove( ref SceneController.always_on_top_, paused_state_.MyTransform );

        paused_state_.MyGameObject.SetActive( false );
    }

    public void restartFromPausedState()
    {
        ComponentSingleton<SoundTools>.Instance.pauseSoundEffects( false );
        moveFromPausedState();
        ComponentSingleton<SkiRaceGameScene>.Instance.RestartScene();
    }

}
