/*
 * Drives the in-race speed HUD. It shows the momentum level, colors the speed bar from
 * momentum_color_, toggles the trick control bar, and feeds the current and target speeds into the
 * bar. setMode enters trick selection, setSpeed updates the bar while a trick is chosen, and
 * setEvaluationMode plays the result animations. getCurrentTargetEvaluation scores how close the
 * stored speed sits to the stored target range.
 */
using UnityEngine;

public class SpeedControlBar : CustomMonoBehaviour
{
    public HotCoolYoursWrapper    hot_cool_yours_wrapper_;
    public SpeedBarWrapper        speed_bar_wrapper_;
    public TrickControlBar     trick_controll_bar_;

   
    public AnimationCurve evaluation_curve_ = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    
    private FloatRange target_speed_;
    private float current_speed_;
    
    /// <summary>
    /// Indexed by (int)SectionedMomentumLevel, so it needs one color for each level the game passes
    /// in.
    /// </summary>
    public Color[] momentum_color_ = new Color[3];

    public void OnEnable()
    {
        // Every enable resets both the HUD and the ski controller's momentum, so reactivating
        // mid-race also resets momentum.
        setInitialState();
    }
    public void setInitialState()
    {
        trick_controll_bar_.MyGameObject.SetActive(false);
        hot_cool_yours_wrapper_.setMomentumLevel(SectionedMomentumLevel.LOW);
        speed_bar_wrapper_.setColor(momentum_color_[(int)SectionedMomentumLevel.LOW]);
        speed_bar_wrapper_.trick_target_.MyGameObject.SetActive(false);
        speed_bar_wrapper_.setBarFactor(0.001f);

        MyGameObject.SetActive(true);
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.momentum_factor_ = ComponentSingleton<SkiRaceGameScene>.Instance.starting_momentum_;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.current_momentum_level_ = SectionedMomentumLevel.LOW;
    }

    public void setEvaluationMode(float evaluation, SectionedMomentumLevel new_momentum)
    {
        // Evaluation is scaled to whole points: 0.37 gives 37, while 0.004 rounds to 0, and the
        // bar then plays its non-positive animation.
        int points = Mathf.RoundToInt(evaluation*100);

		speed_bar_wrapper_.StartBarEvalAnim(points > 0);
        speed_bar_wrapper_.trick_target_.StartZoneAnim();
        speed_bar_wrapper_.trick_target_.StartEvaluationAnim(points);
        hot_cool_yours_wrapper_.setMomentumLevel(new_momentum);
        speed_bar_wrapper_.setColor(momentum_color_[(int)new_momentum]);
        trick_controll_bar_.MyGameObject.SetActive(false);
    }
    
    public void setMode(FeatureDesc feature_, int section_index, bool use_rail_lists_, SectionedMomentumLevel momentum)
    {
        hot_cool_yours_wrapper_.setMomentumLevel(momentum);
        trick_controll_bar_.setMode(feature_, section_index, use_rail_lists_, momentum, momentum_color_[(int)momentum]);
        speed_bar_wrapper_.setColor(momentum_color_[(int)momentum]);
        trick_controll_bar_.MyGameObject.SetActive(true);
        speed_bar_wrapper_.trick_target_.MyGameObject.SetActive(true);
        speed_bar_wrapper_.trick_target_.ResetTrickPanel();
    }

    public void setSpeed(FloatRange target_speed, float current_speed)
    {
        target_speed_ = target_speed;
        current_speed_ = current_speed;
        // The speeds are always stored for getCurrentTargetEvaluation, but the bar only moves
        // while a trick is selected.
        if (trick_controll_bar_.getCurrentTrick() != null)
        {
            speed_bar_wrapper_.setTargetFactor(target_speed, trick_controll_bar_.getCurrentTrick().TrickName);
            speed_bar_wrapper_.setBarFactor(current_speed);
        }
    }

    public float getCurrentTargetEvaluation()
    {
        // Evaluates the curve at 1 minus the target range's factor for the stored speed; for
        // example, a factor of 0.25 gives 0.75 with the default linear curve.
        return (evaluation_curve_.Evaluate(1.0f - target_speed_.getFactorFromCenter(current_speed_)));
    }
}
