/*
 * Moves a skier along splines and drives its animator. Each frame, Update turns brake input and
 * momentum into a damped speed, which sets the follower speed and animation speed. Update also
 * adjusts tilt, grab easing, camera FOV and look damping. Awake and ResetSkiController subscribe
 * ControlPointChange to the follower. ControlPointChange picks up speed-control, speed-branch and
 * rail data from the splines, fires the registered delegates, and stores that data for the next
 * comparison. Trick descriptions and trick lists are data assets that setTrick and the
 * speed-branch choice read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkiTrickSubList
{
    /// <summary>
    /// May be null; Length reports 0 then, but at does not check.
    /// </summary>
    public SkiTrickDesc[] Items_ = null;

    public int Length
    {
        get
        {
            if (Items_ == null)
            {
                return 0;
            }
            return Items_.Length;
        }
    }

    public SkiTrickDesc at(int index)
    {
        return Items_[index];
    }
}

public class SkiTrickList : ScriptableObject
{

    public SkiTrickDesc[] trick_list_ = null;

    public SkiTrickDesc getTrick(int id)
    {
        // Returns null for an empty list or an out-of-range id, so the clamp below only receives
        // ids already in range.
        if (trick_list_ == null || trick_list_.Length <= 0 || id >= trick_list_.Length || id < 0)
        {
            return null;
        }
        return trick_list_[ArrayUtil.clampLength(id, trick_list_.Length)];
    }
    public bool Contains(SkiTrickDesc trick)
    {
        if (trick == null)
        {
            return false;
        }
        return ArrayUtil.ArrayContains(trick_list_, trick);
    }
}

public class SkiTrickDesc : SkiAnimationDesc
{
    public SkiTrickDesc backside_version_;
    /// <summary>
    /// On first read, replaces the "Trick" default with the asset name, so reading this property
    /// writes trick_name_.
    /// </summary>
    public string TrickName{get{if(trick_name_ == "Trick")
            {
                trick_name_ = this.name;
            } return trick_name_;}}
    public bool switched_ = false;
    public bool is_two_part_ = false;
    /// <summary>
    /// Its center sets the speed used when the scene's perfect-trick speed option is on.
    /// </summary>
    public FloatRange speed_range_ = new FloatRange(0.5f, 1f);
    public float points_ = 10;
    public AnimationCurve evaluation_curve_ = AnimationCurve.Linear(0,0,1,1);
    public string trick_name_ = "Trick";
    public float momentum_ = 0.33f;
    public float dificulty_rating_ = 0.5f;
    public float grab_dificulty_ = 1f;
}

[RequireComponent(typeof(SimpleSplineFollower))]
public class SkiController : CustomMonoBehaviour
{
    [HideInInspector]
    public SimpleAnimationController animation_controller_ = null;
    [HideInInspector]
    public SimpleSplineFollower spline_follower_ = null;
    [HideInInspector]
    public TransformTracker transform_tracker_ = null;
    [HideInInspector]
    public SkiRecorder ski_recorder_ = null;
    [HideInInspector]
    public SkiAnimEvent spline_animation_params_ = null;
    [HideInInspector]
    public SpeedControl speed_control_ = null;
    [HideInInspector]
    public SpeedBranchOptions speed_branch_ = null;
    [HideInInspector]
    public RailBalanceEvent rail_balance_ = null;

    BasicFollowCam follow_camera_ = null;
    SkiEffects ski_effects_ = null;

    SkiControllerDelegate on_branch_choice_ = null;
    SkiControllerDelegate on_branch_speed_ = null;
    SkiControllerDelegate on_rail_control_ = null;

    SkiTrickDesc curret_trick_;

    FeatureDesc feature_desc_ = null;
    int feature_section_id_ = 0;

    /// <summary>
    /// Remembers which branch spline already fired, so OnSpeedSplineChoice runs once per branch
    /// spline.
    /// </summary>
    SimpleSpline last_speed_branched_spline_;

    public SimpleSplineFollower Follower
    {
        get
        {
            if (!spline_follower_)
            {
                 spline_follower_ =this.GetComponent<SimpleSplineFollower>();
            }
            return spline_follower_;
        }
    }

    public BasicFollowCam Cam
    {
        get
        {
            if (!follow_camera_)
            {
                follow_camera_ = GetComponent<BasicFollowCam>();
            }
            return follow_camera_;
        }
    }

    public SkiEffects SkiEffectsCont
    {
        get
        {
            if (!ski_effects_)
            {
                ski_effects_ = GetComponent<SkiEffects>();
            }
            return ski_effects_;
        }
    }

    public SkiAnimationDesc direction_param_ = null;
    public float direction_param_scale_ = 10f;
    public SkiAnimationDesc speed_param_ = null;
    public SkiAnimationDesc brake_param_ = null;
    public SkiAnimationDesc trick_dir_param_ = null;
    public SkiAnimationDesc balance_peram_ = null;

    public SkiAnimationDesc grab_peram_ = null;
    public SkiAnimationDesc grab_optional_state_ = null;
    public SkiAnimationDesc up_factor_param = null;

    public SkiAnimationDesc speed_out_ = null;

    public SkiAnimationDesc default_animation_perams_ = null;

    public SkiAnimationDesc switch_param_ = null;

    public SkiTrickDesc default_trick_id_ = null;

    public bool debug_spline_anim_ = false;

    public float balance_factor_ = 0;
    public float grab_factor_ = 0;

    public Transform override_transform_ = null;


	public void addBranchChooseDelegate(SkiControllerDelegate on_branch_choice)
	{
		on_branch_choice_ += on_branch_choice;
	}
	public void removeBranchChooseDelegate(SkiControllerDelegate on_branch_choice)
	{
		on_branch_choice_ -= on_branch_choice;
	}

	public void addBranchSpeedDelegate(SkiControllerDelegate on_branch_speed)
	{
		on_branch_speed_ += on_branch_speed;
	}
	public void removeBranchSpeedDelegate(SkiControllerDelegate on_branch_speed)
	{
		on_branch_speed_ -= on_branch_speed;
	}
	public void addRailControlDelegate(SkiControllerDelegate on_rail_control)
	{
		on_rail_control_ += on_rail_control;
	}
	public void removeRailControlDelegate(SkiControllerDelegate on_rail_control)
	{
		on_rail_control_ -= on_rail_control;
	}

    private void OnSpeedRail()
    {
        if (on_rail_control_ != null)
        {
            on_rail_control_(this);
        }
    }

    private void OnUserSplineChoice()
    {
        if (on_branch_choice_ != null)
        {
            on_branch_choice_(this);
        }
    }
    private void OnSpeedSplineChoice()
    {
        // The branch key is the momentum level's integer plus the current speed factor, and the
        // current trick also goes to getBranch.
        SimpleSpline speedBranch_ = speed_branch_.getBranch((int)current_momentum_level_ + FloatUtil.getFactorBetween(test_speed_.Value, min_, max_, true), curret_trick_);

        // Converts the chosen spline into the outgoing connection index of the current spline.
        spline_follower_.branch_choice_ = spline_follower_.spline_sample_.Current.Spline.getOutConectionIndex(speedBranch_);

        if (on_branch_speed_ != null)
        {
            on_branch_speed_(this);
        }
    }

	// Use this for initialization
	void Awake () {
        // The Animator is taken from the same child object as the animation controller.
        animation_controller_ = GetComponentInChildren<SimpleAnimationController>();
        if (animation_controller_)
        {
            animation_controller_.SetAnimator(animation_controller_.GetComponent<Animator>());
        }

        spline_follower_ = this.GetComponent<SimpleSplineFollower>();
        // ResetSkiController subscribes these two handlers again after ResetFollower.
        spline_follower_.addControlPointDelegate(this.ControlPointChange);
        spline_follower_.addControlPointDelegate(this.BranchChoice);
        if (spline_follower_)
        {
            transform_tracker_ = spline_follower_.GetComponent<TransformTracker>();
        }

        // Gives the recorder a back-reference so it can read this controller.
        ski_recorder_ = GetComponent<SkiRecorder>(this.MyGameObject, true);
        ski_recorder_.setSkiController(this);
    }

    void OnEnable()
    {
        // Starts with the default trick, direction 1 and switch 0.
        setTrick(default_trick_id_, 1, 0);
        last_speed_branched_spline_ = null;
        test_speed_.Reset(0);

        spline_path_.Clear();

        // Goes through the property setter, which logs the value.
        momentum_factor_ = ComponentSingleton<SkiRaceGameScene>.Instance.starting_momentum_;
    }

	public bool use_direct_speed_ = true;

    public FloatDamp test_speed_ = new FloatDamp();
    public float acc_cap = 1f;
    public float min_ = 3f;
    public float max_ = 7f;
    public float break_force_ = 10f;
  
    private List<TrackedControlSample> spline_path_ = new List<TrackedControlSample>();

    /// <summary>
    /// Every assignment is logged before being stored in momentum_factor_A.
    /// </summary>
    public float momentum_factor_{set {StaticDbg.__LOG("" + value);  momentum_factor_A = value;} get { return momentum_factor_A; } }

    public float brake_factor_ = 0;

    public float momentum_factor_A = 0.5f;
    public SectionedMomentumLevel current_momentum_level_ = SectionedMomentumLevel.LOW;

    public bool use_momentum_to_block_speed_ = true;
    public float base_fov_ = 65;
    public float for_momentum_mult_ = 5;


    /// <summary>
    /// Indexed by (int)current_momentum_level_ in updateDynamicSpeed, so the level's integer must
    /// stay below 3.
    /// </summary>
    public SpeedMomentumSetting[] momentum_speed_settings_ = new SpeedMomentumSetting[3]{new SpeedMomentumSetting(), new SpeedMomentumSetting(), new SpeedMomentumSetting() };
    public float airtime_damp_target_ = 1f;
    public FloatDamp airtime_dampeding_target_ = new FloatDamp(1,0);

    private float move_to_grab_factor_ = 0;
    public string root_anim_state_ = "skier_idle_01";

    public bool momentum_changeable_ = true;

	// Update is called once per frame
	void Update () {
        // Skips the frame when required components are missing or time is stopped.
        if (!animation_controller_ || !transform_tracker_ || Time.deltaTime <= 0) 
        {  
            return;
        }
      
        // The level follows momentum only while a feature is set and changes are allowed.
        if (feature_desc_ && momentum_changeable_)
        {
            current_momentum_level_ = feature_desc_.getLevelFromFactor(momentum_factor_);
        }
       
        updateSplineAnimParams();
        updateSlineMovementParams();
        updateDynamicSpeed();
        // The override transform is cleared before the up-factor rotation, so that rotation is
        // rebuilt from identity each frame instead of accumulating.
        resetOverrideTransform();

        if (up_factor_param && override_transform_)
        {
            float normal_up_factor = up_factor_param.getParamValue(animation_controller_);
            // Up factor 0 keeps the skier's own up; 1 uses world up.
            Vector3 _up_dir = Vector3.Slerp(this.MyTransform.up, Vector3.up, normal_up_factor);

            override_transform_.rotation = Quaternion.LookRotation(Vector3.Cross(override_transform_.right, _up_dir), _up_dir);
        }

        if (grab_peram_)
        {
            // Eases toward the target by 3*dt per frame: from 0 toward 1 at dt 0.02 it reaches
            // 0.06.
            grab_peram_.setParamValue(animation_controller_, Mathf.Lerp(grab_peram_.getParamValue(animation_controller_), move_to_grab_factor_, 3f * Time.deltaTime), grab_factor_);
            grab_factor_ = grab_peram_.getParamValue(animation_controller_);
        }

        if (feature_desc_)
        {

            // Example: base 65 and level integer 2 give 65+2*5=75.
            float _target_fov = base_fov_ + (int)feature_desc_.getLevelFromFactor(momentum_factor_) * for_momentum_mult_;
            // Retargets only when the value changes, so the camera's transition is not restarted
            // every frame.
            if (Cam.getFovTarget() != _target_fov)
            {
                Cam.setFovTarget(_target_fov, 1);
            }
        }

        // In the air, look damping moves toward airtime_damp_target_; otherwise it decays toward 0
        // and snaps to 0 below 0.01.
        if(SkiEffectsCont.current_effects_state_ == SkiEffects.EffectState.AIR)
        {
            Cam.damp_look_.damp_t_ = airtime_dampeding_target_.Update( airtime_damp_target_);
        }
        else
        {
            Cam.damp_look_.damp_t_ = (airtime_dampeding_target_.Update(0) < 0.01) ? 0 : airtime_dampeding_target_.Value;
        }
	}

    public void resetOverrideTransform()
    {
        if (!override_transform_)
        {
            return;
        }

        override_transform_.localPosition = Vector3.zero;
        override_transform_.localRotation = Quaternion.identity;
    }

    void updateSplineAnimParams()
    {
        if (!spline_animation_params_)
        {
            return;
        }
        float spline_progress = spline_follower_.current_progress_;
        float cp_progress = spline_follower_.last_section_prec_;

        // When the next point lies on another spline, progress is reported as finished.
        if (spline_follower_.spline_sample_.Current.Spline != spline_follower_.spline_sample_.Next.Spline)
        {
            spline_progress = 1;
        }
        spline_animation_params_.SetAnimParams(animation_controller_, spline_progress, cp_progress, curret_trick_, debug_spline_anim_ ? (spline_follower_.spline_sample_.Current.Spline.name + "//" + spline_follower_.spline_sample_.Current.name) : string.Empty);

    }

    void updateSlineMovementParams()
    {
        if (direction_param_)
        {
            // Yaw velocity is negated and scaled, e.g. 0.1 gives -1 with scale 10.
            direction_param_.setParamValue(animation_controller_, -(transform_tracker_.damped_euler_y_vel_.Value * direction_param_scale_));
        }
        if (brake_param_)
        {
            brake_param_.setParamValue(animation_controller_, brake_factor_);
        }
    }

    void updateDynamicSpeed()
    {
        float dt = Time.deltaTime;
        float lead_dir = -1;
        if(lead_dir > 0)
        {
            lead_dir = 0;
        }
        // Mathf.Lerp clamps t to 0..1, so t -1 yields acc_cap, giving acc_cap*dt.
        lead_dir = Mathf.Lerp(acc_cap, -acc_cap, lead_dir)*dt;

       // Example: acc_cap 1, brake 0.5, force 10, dt 0.02 gives 0.02-0.1=-0.08.
       lead_dir -= brake_factor_ * break_force_ * dt;

        if (use_momentum_to_block_speed_)
        {
            // The upper limit scales with momentum: min 3, max 7, momentum 0.5 gives 3+4*0.5=5.
            test_speed_.Update(Mathf.Clamp(test_speed_.Value + lead_dir, min_, (min_ + ((max_ - min_) * momentum_factor_))), dt);
        }
        else
        {
            test_speed_.Update(Mathf.Clamp(test_speed_.Value + lead_dir, min_, max_), dt);
        }

        float attack_factor_ = 1f;
        if (speed_out_)
        {
            attack_factor_ = speed_out_.getParamValue(animation_controller_);
        }
		if(!use_direct_speed_)
		{
			// With direct speed off, speed is pinned to max_ every frame.
			test_speed_.Reset(max_);
		}

        // Overrides the damped speed with Lerp(min_, max_) at the trick's speed-range center.
        if (ComponentSingleton<SkiRaceGameScene>.Instance.use_perfect_trick_speed_ && curret_trick_) { test_speed_.Reset(Mathf.Lerp(min_, max_, curret_trick_.speed_range_.getCenter())); }
		float speed_factor_ = FloatUtil.getFactorBetween(test_speed_.Value, min_, max_, true);

        // Rider speed comes from the current momentum level's range, then is scaled by the
        // speed_out_ animator value.
        float rider_speed_factor_ = momentum_speed_settings_[(int)current_momentum_level_].rider_range_.getAtFactor(speed_factor_);
        spline_follower_.speed_ = rider_speed_factor_ * attack_factor_;

        setAnimSpeed(momentum_speed_settings_[(int)current_momentum_level_].animation_range_.getAtFactor(speed_factor_));
    }

    public void setBreakFactor(float break_factor)
    {
        brake_factor_ = break_factor;
    }

    public float getCurrentSpeedFactor()
    {
        return (FloatUtil.getFactorBetween(test_speed_.Value, min_, max_, true));
    }

    public void setAnimSpeed(float f_value)
    {
        if (speed_param_ && animation_controller_)
        {
            speed_param_.setParamValue(animation_controller_, f_value);
        }
    }
    public float getAnimSpeed()
    {
        if (speed_param_ && animation_controller_)
        {
            return speed_param_.getParamValue(animation_controller_);
        }
        return 0;
    }

    void addSimpleSplineToTrackedSplines(SimpleSpline spline, float time_on_spline_)
    {
        spline_path_.Add(new TrackedControlSample(spline, time_on_spline_));
    }

    void BranchChoice(SimpleSplineFollower spline_follower)
    {

    }

    void ControlPointChange(SimpleSplineFollower spline_follower)
    {
        // Each control-point change appends the current spline to spline_path_, which OnEnable
        // clears.
        addSimpleSplineToTrackedSplines(spline_follower.spline_sample_.Current.Spline, 1f);


        spline_animation_params_ = spline_follower_.spline_sample_.Current.Spline.MySkiAnimEvent;

        SpeedControl _s_cont = spline_follower_.spline_sample_.Last.Spline.MySpeedControl;
        // Keeps the existing branch options only if they belong to the last point; otherwise it
        // reads them from the last point's spline.
        SpeedBranchOptions _s_branch = (!speed_branch_ || speed_branch_.my_spline_ != spline_follower_.spline_sample_.Last) ? spline_follower_.spline_sample_.Last.Spline.MySpeedBranchOptions : speed_branch_;
        RailBalanceEvent _s_rail = spline_follower_.spline_sample_.Current.MyRailBalanceEvent;

        // Fires on entering a rail, when no rail was active before.
        if (_s_rail != null && rail_balance_ == null)
        {
            OnSpeedRail();
        }
        // Fires once per branch spline, when the last point is the current spline's last point.
        if (speed_branch_ != null && speed_branch_.my_spline_ != last_speed_branched_spline_ && spline_follower_.spline_sample_.Last == spline_follower_.spline_sample_.Current.Spline.LastPoint )
        {
            last_speed_branched_spline_ = speed_branch_.my_spline_;
            OnSpeedSplineChoice();
        }
        // Fires on entering a speed-control region and adopts that region's feature.
        if (_s_cont != null && speed_control_ == null)
        {
            OnUserSplineChoice();
            if (_s_cont.feature_ != null && _s_cont.feature_ != feature_desc_)
            {
                feature_desc_ = _s_cont.feature_;
            }
        }

        // Stored only after the checks above, which compare against the previous values.
        speed_control_ = _s_cont;
        speed_branch_= _s_branch;
        rail_balance_ = _s_rail;
    } 
    
    public bool isGrabOptional()
    {
        // Grab is optional only if an optional state exists, the default trick's parameter is not
        // at its fixed value, the optional state is at its fixed value, and the clip is not a
        // prelanding one.
        if(!grab_optional_state_ || isFixedValueInffect(default_trick_id_) || !isFixedValueInffect(grab_optional_state_) || animation_controller_.getCurrentClipName().Contains("prelanding"))
        {
            return false;
        }
        return true;
    }

    public SkiTrickDesc getTrick()
    {
        return curret_trick_;
    }

    public void setTrick(SkiTrickDesc trick_desc, int trick_dir, float switch_)
    {
        this.curret_trick_ = trick_desc;
        // Null falls back to default_trick_id_, which must be assigned for the calls below.
        if (!curret_trick_)
        {
            curret_trick_ = default_trick_id_;
        }
        curret_trick_.setParamValue(animation_controller_, 1);
        trick_dir_param_.setParamValue(animation_controller_, trick_dir);
        // Uses trick_desc, not curret_trick_, so with a defaulted trick the switch parameter is
        // left unchanged; switched tricks turn 1 into 0 and anything else into 1.
        if (trick_desc && trick_desc.switched_ && switch_param_)
        {
            switch_param_.setParamValue(animation_controller_, (switch_ == 1f) ? 0f : 1f);
        }
        else if (trick_desc && switch_param_)
        {
            switch_param_.setParamValue(animation_controller_, switch_);
        }
    }

    public void setBalance(float f_value)
    {
        balance_factor_ = f_value;
        if (balance_peram_)
        {
            balance_peram_.setParamValue(animation_controller_, balance_factor_);
        }
    }

    public void setGrab(float f_value, bool set_as_target_)
    {
        // With set_as_target_ true, only Update's easing target changes; otherwise the parameter
        // is also written at once.
        move_to_grab_factor_ = f_value;
        if (!set_as_target_ && grab_peram_)
        {
            grab_peram_.setParamValue(animation_controller_, f_value);
        }
    }

    public void ResetSkiController()
    {
        Cam.setFovTarget(base_fov_, 0.01f);
        spline_animation_params_ = null;
        speed_control_ = null;
        speed_branch_ = null;
        rail_balance_ = null;
        // All delegates are cleared, so subscribers must register again after a reset.
        on_branch_speed_ = null;
        on_rail_control_ = null;
        on_branch_choice_  = null;
        curret_trick_ = null;
        feature_desc_ = null;
        feature_section_id_ = 0;

        momentum_factor_ = ComponentSingleton<SkiRaceGameScene>.Instance.starting_momentum_;
        current_momentum_level_ = SectionedMomentumLevel.LOW;
        momentum_changeable_ = true;

        if (spline_follower_)
        {
            // ResetFollower comes before re-adding the handlers.
            spline_follower_.ResetFollower(0);
            spline_follower_.addControlPointDelegate(this.ControlPointChange);
            spline_follower_.addControlPointDelegate(this.BranchChoice);
        }
    }

    public void setDefaultAnimationPerams()
    {
        if (default_animation_perams_)
        {
            default_animation_perams_.setParamValue(animation_controller_, 0);
        }
    }

    public float getAnimParam(SkiAnimationDesc desc)
    {
        return desc.getParamValue(animation_controller_);
    }

    public bool isFixedValueInffect(SkiAnimationDesc desc)
    {
        // Uses exact float equality with the fixed value.
        return getAnimParam(desc) == desc.fixed_value_;
    }

    public FeatureDesc getCurrentFeature()
    {
        return feature_desc_;
    }

    public int getCurrentFeatureSectionID()
    {
        return feature_section_id_;
    }

    public void setSectionID(int id)
    {
        if (feature_desc_)
        {
            // With a feature, the id is mapped through the feature relative to the current
            // section; without one, it is stored directly.
            feature_section_id_ = feature_desc_.getIdForChoiceIndex(feature_section_id_, id);
        }
        else
        {
            feature_section_id_ = id;
        }
    }

    public void resetAnim()
    {
        setDefaultAnimationPerams();
        animation_controller_.setResetAnimState(root_anim_state_);
    }
}
