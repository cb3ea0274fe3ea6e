/*
 * Prepares the pre-race screen. It halts the skier and resets it onto the start spline, settles
 * the tutorial flag, and sets up either the three route buttons or a single continue button.
 * Leaving the state goes through StartEvent, which hides the tutorial and asks the scene to start
 * playing. A route button reaches StartEvent through setDificulty, which first stores the chosen
 * path index, while a forced tutorial skips the screen and starts on the easy path.
 */
using UnityEngine;

public class SkiIntroState : CustomMonoBehaviour
{
    public SimpleSpline start_spline_;
    public PathChoiceWrapper choice_hard_;
    public PathChoiceWrapper choice_med_;
    public PathChoiceWrapper choice_easey_;
    public GameObject simple_continue_btn_;
    public TutorialBox tutorial_;
    public GameObject choose_route_; 

    void OnEnable()
    {
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.enabled = false;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setAnimSpeed( 0f );
        // Outside the editor the tutorial runs until RaceEnd has stored the tutorial_complete key.
        // In the editor the scene's own setting is kept.
        ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ = Application.isEditor ? ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ : !PlayerPrefs.HasKey( "tutorial_complete" ); //default to no tutorial if this if NOT an editor build.

        if( ComponentSingleton<QuavitecMain>.Instance != null && ComponentSingleton<QuavitecMain>.Instance.force_tutorial_ )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ = true;
        }

        if( ComponentSingleton<SkiRaceGameScene>.Instance.use_single_path_choice_ )
        {
            if( !ComponentSingleton<SkiRaceGameScene>.Instance.AllPathsEnabled )
            {
                // Indices 0, 1 and 2 of the first feature's choice_enabled_transforms_ belong to
                // the hard, medium and easy buttons, matching the path indices that setDificulty
                // assigns.
                choice_hard_.setOption( true, !ComponentSingleton<SkiRaceGameScene>.Instance.features_[ 0 ].choice_enabled_transforms_[ 0 ] );
                choice_med_.setOption( true, !ComponentSingleton<SkiRaceGameScene>.Instance.features_[ 0 ].choice_enabled_transforms_[ 1 ] );
                choice_easey_.setOption( true, !ComponentSingleton<SkiRaceGameScene>.Instance.features_[ 0 ].choice_enabled_transforms_[ 2 ] );
            }
            else
            {
                choice_hard_.setOption( true, false );
                choice_med_.setOption( true, false );
                choice_easey_.setOption( true, false );
            }

            // setDificulty compares its argument against the three dispatchers' own objects, so a
            // button must pass its dispatcher's object for the choice to register.
            choice_hard_.message_dispatcher_.target = MyGameObject;
            choice_med_.message_dispatcher_.target = MyGameObject;
            choice_easey_.message_dispatcher_.target = MyGameObject;
            choice_easey_.message_dispatcher_.functionName = "setDificulty";
            choice_med_.message_dispatcher_.functionName = "setDificulty";
            choice_hard_.message_dispatcher_.functionName = "setDificulty";

            simple_continue_btn_.SetActive( false );
        }
        else
        {
            choice_hard_.setOption( false, true );
            choice_med_.setOption( false, true );
            choice_easey_.setOption( false, true );

            simple_continue_btn_.SetActive( true );
        }


        if( start_spline_ != null )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Follower.setTargetSpline( start_spline_ );
        }

        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.resetOverrideTransform();
        Time.timeScale = 1.0f;

        if( ComponentSingleton<SkiRaceGameScene>.Instance != null )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.ResetSkiController();
        }
        
        // The route chooser stays visible unless the regular tutorial is shown. The forced
        // tutorial leaves it active, but by then play has already been requested.
        bool choose_route_use_flag = true;
        if( ComponentSingleton<QuavitecMain>.Instance != null && ComponentSingleton<QuavitecMain>.Instance.force_tutorial_ )
        {
            startForcedTutorial();
        }
        else if( ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && tutorial_ != null )
        {
            choose_route_use_flag = false;
            tutorial_.ShowTutorial();
            
            // start tutorial.
        }

         choose_route_.SetActive( choose_route_use_flag );
    }

    void Update()
    {
    }

    void StartEvent()
    {
        if( tutorial_ != null )
        {
            tutorial_.HideTutorial();
        }
        
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToPlayingState();
    }

    void startForcedTutorial()
    {
        // Clearing the flag means the next intro is not forced again.
        ComponentSingleton<QuavitecMain>.Instance.force_tutorial_ = false;
        ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ = 2; // force easy path
        ComponentSingleton<SkiRaceGameScene>.Instance.moveToPlayingState();
    }

    void setDificulty( GameObject selected_object )
    {
        // The three checks are independent. If the object matches none of them, the previously
        // chosen path stays and the race still starts.
        if( selected_object == choice_hard_.message_dispatcher_.gameObject )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ = 0;
        }

        if( selected_object == choice_med_.message_dispatcher_.gameObject )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ = 1;
        }

        if( selected_object == choice_easey_.message_dispatcher_.gameObject )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_ = 2;
        }

        StartEvent();
    }
}
