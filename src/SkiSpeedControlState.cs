/*
 * Runs the braking phase before a trick. Any touch counts as braking. Hold time drives the
 * controller's brake factor through decel_input_ and, by default, the slow-motion factor through
 * slomo_effect. Each frame the speed bar compares the current trick's speed range with the skier's
 * speed factor. The trick is passed to the controller while the bar's evaluation is positive, or
 * always in perfect-speed mode. getSpeedControlEvaluation lowers the score by up to
 * max_time_deduction_factor_, scaled by total brake time.
 */
using UnityEngine;

public class SkiSpeedControlState : CustomMonoBehaviour
{
   
    private SkiController ski_controller_;
    public float max_time_deduction_factor_ = 0.3f;
    public float max_deduction_time_ = 1.0f;

    public ScaledCurve slomo_effect = new ScaledCurve(AnimationCurve.Linear(0, 1, 1, 1), 1, 1);
    public ScaledCurve decel_input_ = new ScaledCurve(AnimationCurve.Linear(0, 1, 1, 1), 1, 1);

    public SpeedControlBar controll_bar_;
     
    /// <summary>
    /// Two timers: time_on_break_ adds up all braking since enable and feeds the score deduction.
    /// sub_time_on_brake_ measures only the current hold and drives the curves.
    /// </summary>
    private bool break_pressed_ = false;
    private float time_on_break_ = 0;
    private float enter_switched_ = 0;

    public TutorialBox brake_tutorial_;


    Slowmo slowmo;
    public bool use_speed_factor_for_game_time_ = false;


    float sub_time_on_brake_ = 0;
    public InputButton i_button_;

    InputMonitor input_monitor_;

    bool input_position_ = false;
    
    public UISprite break_button_;

    void Awake()
    {
        sub_time_on_brake_ = 0;
        slowmo = base.GetComponent<Slowmo>();
        input_monitor_ = GetComponent<InputMonitor>(MyGameObject);
        // The tap area starts at 30% of the screen width and is only used to move the brake
        // button's visual. Braking itself reacts to touches anywhere.
        input_monitor_.registerInputArea<InputMode>("break", InputType.TAP,
                                        new Rect(Screen.width * 0.3f, 0, Screen.width, Screen.height), inputCallback);
    }

    void OnEnable()
    {
        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;
        break_pressed_ = false;
        // Starting at 0.1 means even a run with no braking loses some score. With the defaults
        // that is 0.3 × 0.1 / 1 = 3%.
        time_on_break_ = 0.1f;
        sub_time_on_brake_ = 0;

        FeatureDesc feature = ski_controller_.getCurrentFeature();
         
		int section_index = ski_controller_.getCurrentFeatureSectionID();

		StaticDbg.__LOG( string.Empty + ski_controller_.momentum_factor_ );

        controll_bar_.setMode(feature, section_index, false, ski_controller_.current_momentum_level_);

        SkiTrickDesc current_trick = controll_bar_.trick_controll_bar_.getCurrentTrick();

        if (null == current_trick)
        {
            // With no trick the target range is the single value 1.
            controll_bar_.setSpeed(new FloatRange(1, 1), ski_controller_.getCurrentSpeedFactor());

        }
        else
        {
            controll_bar_.setSpeed(current_trick.speed_range_, ski_controller_.getCurrentSpeedFactor());
        }


        enter_switched_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getAnimParam(ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.switch_param_);

		i_button_.ResetPosition();

		if (feature != null && feature.feature_id_ == 1 && ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && brake_tutorial_ != null)
		{
			brake_tutorial_.ShowTutorial();
		}
    }

    void OnDisable()
    {

        ski_controller_.setBreakFactor(0);
    }


    void Update()
    {
        
        
        Vector2 worldspacePoint = Vector2.zero;
        if (input_monitor_.IsInputActive("break", ref worldspacePoint))
        {
            i_button_.SetPosition(worldspacePoint);
        }
        // Any number of touches anywhere on screen counts as holding the brake.
        if(Input.touchCount > 0)
            StartSlowControl();
        else
            StopSlowControl();

        if (break_pressed_)
        {
			// Real time is used so the slow motion this state causes doesn't slow its own timers.
			time_on_break_ += ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta;
            sub_time_on_brake_ += ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta;
        }

        SkiTrickDesc current_trick = controll_bar_.trick_controll_bar_.getCurrentTrick();
        if (null == current_trick)
        {
            controll_bar_.setSpeed(new FloatRange(1, 1), ski_controller_.getCurrentSpeedFactor());
        }
        else
        {
            controll_bar_.setSpeed(current_trick.speed_range_, ski_controller_.getCurrentSpeedFactor());
        }

        // The brake factor follows the current hold's curve and drops to 0 as soon as no touch
        // remains.
        ski_controller_.setBreakFactor(break_pressed_ ? decel_input_.Evaluate(sub_time_on_brake_) : 0);


        if (ComponentSingleton<SkiRaceGameScene>.Instance.use_perfect_trick_speed_)
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setTrick(current_trick,
                controll_bar_.trick_controll_bar_.getCurrentTrickDirection(), enter_switched_);
        }
        else
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setTrick(controll_bar_.getCurrentTargetEvaluation() > 0 ? current_trick : null,
                controll_bar_.trick_controll_bar_.getCurrentTrickDirection(), enter_switched_);
        }

        // The slow-motion factor comes from 1 − speed factor when use_speed_factor_for_game_time_
        // is set; otherwise it comes from the current hold time.
        if (use_speed_factor_for_game_time_)
            slowmo.ConstTimeFac = slomo_effect.Evaluate(1f - ski_controller_.getCurrentSpeedFactor());
        else
            slowmo.ConstTimeFac = slomo_effect.Evaluate(sub_time_on_brake_);

	}

    void StartSlowControl()
    {
		if (ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && brake_tutorial_ && brake_tutorial_.MyGameObject.activeSelf)
			brake_tutorial_.HideTutorial();

        // The hold timer restarts only at the start of a new press. StopSlowControl also zeroes
        // it, so each hold starts its curves from 0.
        if (!break_pressed_)
            sub_time_on_brake_ = 0f;
        break_pressed_ = true;
    }

    void StopSlowControl()
    {
        sub_time_on_brake_ = 0;
        break_pressed_ = false;
    }

    public float getSpeedControlEvaluation()
    {
        // For example, 0.6 s braked with the defaults gives 0.3 × 0.6 = 0.18. An evaluation of 0.8
        // then becomes 0.8 − 0.144 = 0.656. From 1 s on, the deduction is capped at 30%.
        float time_factor = max_time_deduction_factor_ * Mathf.Clamp01(time_on_break_ / max_deduction_time_);

        float diff = controll_bar_.getCurrentTargetEvaluation();
        
        return diff - diff * time_factor;
    }


    void inputCallback(InputMode i_type)
    {
        
        if (i_type == InputMode.INPUT_START)
        {
            // The button grows to 1.1 on press; on release it fades out and shrinks back to 1.
            i_button_.Scale(new Vector3(1, 1, 1), new Vector3(1.1f, 1.1f, 1.1f));
        }
        else if (i_type == InputMode.INPUT_RELEASE)
        {
            i_button_.Fade(1f, 0f, true);
            i_button_.Scale(new Vector3(1.1f, 1.1f, 1.1f), new Vector3(1, 1, 1));
        }
    }
}
