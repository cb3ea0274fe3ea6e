/*
 * Runs the watch phase after a trick. When use_clone_hack_ is on, it leaves a frozen copy of the
 * skier's override transform behind every step_time_ seconds. setEvaluation hands the result and
 * momentum level to the speed control bar and can show a momentum tutorial. It also locks momentum
 * changes on the controller, and OnDisable unlocks them again.
 */
using UnityEngine;

public class SkiWatchPlayState : CustomMonoBehaviour
{
    SkiController ski_controller_;
    JumpGrabState jumpgrab_;

    public UILabel evaluation_label_;
    public Gradient evaluation_grad_;

    private float state_time_;
    public float step_time_ = 0.1f;

    public bool use_clone_hack_;

    public bool is_grabbing_;
    public float grab_time_;
    public AudioSource[] momentum_sounds_;

    TweenAlpha eval_alpha_;
    TweenPosition eval_position_;

    public SpeedControlBar control_bar_;

    bool use_evaluation_lbl_ = false;

	public TutorialBox momentum_tutorial_;

    void Awake()
    {
        state_time_ = 0;
        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;
        jumpgrab_ = GetComponent<JumpGrabState>();
        // With use_clone_hack_ on, the first clone appears as soon as the state wakes.
        createClone();

        eval_position_ = GetComponent<TweenPosition>(evaluation_label_.cachedTransform.parent.gameObject);
        eval_alpha_ = GetComponent<TweenAlpha>(evaluation_label_.cachedTransform.parent.gameObject);
        // from is captured once here, so every evaluation tween starts at the label's original
        // position.
        eval_position_.from = evaluation_label_.cachedTransform.parent.position;
    }

    void OnEnable()
    {
        // last_entry is fetched but not used further.
        is_grabbing_ = false;

        RaceProgressEntry last_entry = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getLastEntry();
    }

    void OnDisable()
    {
        evaluation_label_.cachedGameObject.SetActive(false);
        ski_controller_.momentum_changeable_ = true;
    }

    void Update()
    {
        state_time_ += Time.deltaTime;

        // The timer is reset to 0, not reduced by step_time_. The leftover is lost, so clones come
        // slightly less often than one per step_time_ (about 10 per second at 0.1).
        if (state_time_ > step_time_)
        {
            createClone();
            state_time_ = 0;
        }
    }
        
    
    void createClone()
    {
        if (!use_clone_hack_) return;

        // Copies the override object at its current pose. The Animator is then removed so the copy
        // stays frozen, and it is unparented so it doesn't follow the skier.
        GameObject clone = GameObject.Instantiate(ski_controller_.override_transform_.gameObject,
        ski_controller_.override_transform_.position, ski_controller_.override_transform_.rotation) as GameObject;


        Animator anim = clone.GetComponent<Animator>();
        Destroy(anim);

        clone.transform.parent = null;
    }

    public void setEvaluation(float logged_evaluation, string evaluation, MomentumSoundLevel sound_level_, SectionedMomentumLevel level)
    {
        // Momentum is unlocked first; it is locked again at the end only when evaluation_label_
        // exists.
        ski_controller_.momentum_changeable_ = true;

        if (evaluation_label_)
        {
            if (use_evaluation_lbl_)
            {
                
                evaluation_label_.cachedGameObject.SetActive(evaluation != string.Empty);
                evaluation_label_.cachedTransform.parent.gameObject.SetActive(evaluation != string.Empty);

                eval_position_.Reset();
                eval_alpha_.Reset();
                // from − (1, −1, 0)·250 moves the label 250 units left and 250 units up.
                eval_position_.to = eval_position_.from - (Vector3.right - Vector3.up) * 250;
                eval_alpha_.enabled = true;
                eval_position_.enabled = true;

                evaluation_label_.text = string.Empty + Localization.Localize(evaluation);
                evaluation_label_.color = control_bar_.momentum_color_[(int)level];
            }
			
            // Only during the tutorial on feature 2, and only when the bar's current level differs
            // from the new level.
            if(ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.getCurrentFeature().feature_id_ == 2 &&
               control_bar_.hot_cool_yours_wrapper_.current_lvl_ != (int)level
			   && momentum_tutorial_)
			{
				momentum_tutorial_.ShowTutorial();
            }

            control_bar_.setEvaluationMode(logged_evaluation, level);

			ski_controller_.momentum_changeable_ = false;
        }
    }
}
