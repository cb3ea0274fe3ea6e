/*
 * Runs the rail balance minigame. Left and right presses change balance_input_. That value feeds
 * the damped input_smooth_, which acts as a velocity on balance_movement_, a position kept in
 * 0..100. The position is scaled to a 0..1 balance_factor, a periodic noise curve is added, and
 * the result is clamped. Each frame the factor goes to the speed bar and to the SkiController. The
 * selected trick is passed on only while the bar's evaluation is positive. OnEnable picks the
 * start position and the slow-motion curve for the current feature and path.
 */
using UnityEngine;

public class RailControllState : CustomMonoBehaviour
{
    Slowmo slowmo;

    public SpeedControlBar speed_bar_;

#region spin out
    /// <summary>
    /// Balance in 0..1; 0.5 is centre.
    /// </summary>
    private float balance_factor = 0.5f;

    bool disable_btn_next_frame = false;
	
    float enter_switched_ = 0;
#endregion
    public ScaledCurve noise_curve;

    public FloatDamp balance_movement_ = new FloatDamp(); 
    public FloatDamp input_smooth_ = new FloatDamp(1.33f,0f); 

	private float balance_time_;
    public float nose_freq = 3;

    private FloatDamp error_factor_ = new FloatDamp(0.33f,0f);
    
    [HideInInspector]
    public float rail_time_ = 0f;

    public float input_mag_ = 3.0f;

	float last_evaluation ;


    public ButtonSelector[] buttons_;

    public TutorialBox balance_tutorial_;


    private float balance_input_;
    float offset_accumulation_;

	float last_angle;

    void Awake()
    {
        slowmo = GetComponent<Slowmo>(MyGameObject);
    }
    
	void OnEnable () 
	{    
        rail_time_ = 0f;
		last_angle = 90;

		// With no race progress entries yet, the previous evaluation counts as 0, which gives the
		// widest random start.
		last_evaluation =ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.NumEntries > 0 ? ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getLastEntry().evaluation_factor_ :  0;

		error_factor_.Reset(0f);


        // The start position is 50 ± up to 20·(1 − last evaluation). For example, last evaluation
        // 0.75 gives 45..55, so balance_factor starts at 0.45..0.55. A perfect 1 starts dead
        // centre.
        balance_movement_.Reset(50f + UnityEngine.Random.Range(-1f, 1f) * (20f * (1-last_evaluation )));
        input_smooth_.Reset(0f);

        balance_factor = balance_movement_.Value / 100f;


        FeatureDesc feature = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getCurrentFeature();
		AnimationCurve time_curve = feature.slowmo_curve_e;
        
		// Path 0 uses slowmo_curve_ and path 1 uses slowmo_curve_m; any other value keeps
		// slowmo_curve_e.
		if (ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_==0)
			time_curve = feature.slowmo_curve_;
		else if (ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_==1)
			time_curve = feature.slowmo_curve_m;

		slowmo.setTimeCurve(slowmo.event_finish_time_, time_curve);
		slowmo.setTimer(slowmo.event_finish_time_, null, true);

        balance_input_ = 0.0f;

		int section_id = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getCurrentFeatureSectionID();

		speed_bar_.setMode(feature, section_id, true, ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.current_momentum_level_);
	   
	   // The switch animation parameter is sampled once on entry and reused for every setTrick
	   // call in this state.
	   enter_switched_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getAnimParam(ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.switch_param_);
		
		for(int b_i = 0 ; b_i < buttons_.Length ; ++b_i)
			buttons_[b_i].SetSelected(false);

		if (feature.feature_id_ == 1 && ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && balance_tutorial_)
			balance_tutorial_.ShowTutorial();
    }

    void OnDisable()
    {
        
        // Balance is put back to centre on exit; the null check covers the scene singleton already
        // being gone.
        if(ComponentSingleton<SkiRaceGameScene>.Instance!=null)
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setBalance(0.5f);

    }

    void Update()
    {
        // balance_time_ runs on real time so slow motion doesn't slow the noise. It is never
        // reset, so the noise phase carries over between rails. rail_time_ uses scaled time and
        // restarts on each enable.
        balance_time_ += ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta;
        rail_time_ += Time.deltaTime;

        if (disable_btn_next_frame)
        {
            disable_btn_next_frame = false;
        }

        // balance_input_ is the net of the held buttons: ±input_mag_ for one button, 0 for none or
        // both.
        float balance_change_rate = balance_input_ * ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta;

        // The smoothed velocity target is capped at ±2·input_mag_, which is ±6 with the default of
        // 3.
        input_smooth_.Update(Mathf.Clamp(input_smooth_.Value + balance_change_rate, -input_mag_ * 2, input_mag_ * 2), ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta );
        
        // The velocity is added to the position each frame and the target is clamped to 0..100
        // before damping.
        balance_movement_.Update(Mathf.Clamp(balance_movement_.Value + input_smooth_.Value, 0, 100), ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta);

        balance_factor = balance_movement_.Value / 100f;

		// The phase is (balance_time_ % nose_freq) / nose_freq, which lies in 0..1. For example,
		// time 7.5 with nose_freq 3 gives 1.5/3 = 0.5.
		float noise = noise_curve.Evaluate(balance_time_ % nose_freq/ nose_freq);
		// Noise shifts balance by 0.3 × the curve value, and the sum is clamped back to 0..1.
		balance_factor += noise * 0.3f;
        balance_factor = Mathf.Clamp01(balance_factor);



		// Perfect-speed mode, or the tutorial on feature 2, pins balance at centre.
		if (ComponentSingleton<SkiRaceGameScene>.Instance.use_perfect_trick_speed_ || 
		    (ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getCurrentFeature().feature_id_== 2))
		{
			balance_factor = 0.5f;
		}


        SkiTrickDesc trick = speed_bar_.trick_controll_bar_.getCurrentTrick();
        if (null == trick)
            speed_bar_.setSpeed(new FloatRange(0.25f, 0.75f), balance_factor);
        else
        {
            // The target window is centred on 0.5 with the trick's range as its width. A range of
            // 0.4 gives 0.3..0.7; with no trick the window is fixed at 0.25..0.75.
            speed_bar_.setSpeed(new FloatRange(0.5f - trick.speed_range_.getRange() * 0.5f, 0.5f + trick.speed_range_.getRange() * 0.5f), balance_factor);
        }

        
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setTrick(speed_bar_.getCurrentTargetEvaluation() > 0 ? trick : null, 
            speed_bar_.trick_controll_bar_.getCurrentTrickDirection(), enter_switched_);

        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.setBalance(balance_factor);
    }

    public void disableSpeedControlBtn()
    {
        disable_btn_next_frame = true;
    }

    public float getBalanceControlEvaluation()
    {
        return speed_bar_.getCurrentTargetEvaluation();
    }

    /// <summary>
    /// Each Down is undone by its matching Up, so presses and releases must come in pairs to return
    /// the input to zero.
    /// </summary>
    public void leftDown()
    {
        balance_input_ -= input_mag_;
    }

    public void leftUp()
    {
        balance_input_ += input_mag_;
    }

    public void rightDown()
    {
        balance_input_ += input_mag_;
    }

    public void rightUp()
    {
        balance_input_ -= input_mag_;
    }
}
