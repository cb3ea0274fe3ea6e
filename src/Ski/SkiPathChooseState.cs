/*
 * Offers a branch choice while slow motion runs at a spline junction. The three path buttons send
 * "ButtonClick" to this object, which records the chosen branch and ends the slow-motion event.
 * When the slow-motion timer finishes, the parent SkiPlayingState is told the path is chosen. In
 * single-path mode the fixed path is applied at once and all buttons are switched off. Junctions
 * with no choices or fewer than two outgoing connections end the event immediately.
 */
using UnityEngine;

public class SkiPathChooseState : CustomMonoBehaviour 
{
    SkiController ski_controller_;

    SimpleSpline choice_spline_;

    Slowmo slowmo;

    private SkiPlayingState playings_state_;

    public PathChoiceWrapper path_a_;
    public PathChoiceWrapper path_b_;
    public PathChoiceWrapper path_c_;

    void Awake()
    {
        slowmo = GetComponent<Slowmo>(MyGameObject);

        playings_state_ = MyTransform.parent.GetComponent<SkiPlayingState>();

        // All three buttons are routed by name to ButtonClick on this object.
        path_a_.message_dispatcher_.target = MyGameObject;
        path_a_.message_dispatcher_.functionName = "ButtonClick";
        
        path_b_.message_dispatcher_.target = MyGameObject;
        path_b_.message_dispatcher_.functionName = "ButtonClick";
        
        path_c_.message_dispatcher_.target = MyGameObject;
        path_c_.message_dispatcher_.functionName = "ButtonClick";
    }



    void OnEnable()
    {
        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;

        // Nothing is set up when the controller has no speed_control_.
        if (!ski_controller_.speed_control_)
            return;

        if (ComponentSingleton<SkiRaceGameScene>.Instance.use_single_path_choice_)
        {
            setOption(ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_);
            slowmo.ConstTimeFac = 1f;
            playings_state_.ChosenPath();

			path_a_.setOption(false, true);
			path_b_.setOption(false, true);
			path_c_.setOption(false, true);

            return;
        }

        slowmo.setTimer(slowmo.event_finish_time_, OnSlowmoFinished);

        // The spline's default next connection is set first, so the skier follows it if the timer
        // runs out without a click.
        ski_controller_.spline_follower_.branch_choice_ = ski_controller_.spline_follower_.spline_sample_.Last.Spline.default_Next_connection_;

       
        if (ski_controller_.speed_control_.NumChoices <= 0)
        {
			slowmo.FinishEvent();
            return;            
        }

        choice_spline_ = ski_controller_.spline_follower_.spline_sample_.Last.Spline;
		int num_sub_choices = choice_spline_.NumOutConnections;


		if(num_sub_choices <= 1)
		{
			slowmo.FinishEvent();
			return;         
		}

        
        int current_id = ski_controller_.getCurrentFeatureSectionID();
        FeatureDesc current_attached_feature = ski_controller_.getCurrentFeature();

        // By section: section 0 offers A and B, section 1 offers A, B and C, and section 2 and
        // above offer B and C. Feature 1 always adds C. Features above 3 force A on and C off.
        bool enable_A = current_id <= 1;
        bool enable_B = true;
        bool enable_C = current_id >= 1;

        if (current_attached_feature.feature_id_ == 1)
            enable_C = true;
        else if (current_attached_feature.feature_id_ > 3)
        {
            enable_C = false;
            enable_A = true;
        }
        
        // Each button gets two flags: the enable flag from the section rules above and a disable
        // flag from the feature's IsChoiceEnabled for its index.
        bool disable_A = !current_attached_feature.IsChoiceEnabled(0);
        bool disable_B = !current_attached_feature.IsChoiceEnabled(1);
        bool disable_C = !current_attached_feature.IsChoiceEnabled(2);
      
        path_a_.setOption(enable_A, disable_A);
        path_b_.setOption(enable_B, disable_B);
        path_c_.setOption(enable_C, disable_C);

    }

    void OnSlowmoFinished(TimedEvent timed_event)
    {
		playings_state_.ChosenPath();
    }


    void ButtonClick(GameObject obj)
    {
        int i = 0;
        // These are separate ifs; an object that matches none of the buttons leaves i at 0, which
        // means path A.
        if (obj == path_a_.message_dispatcher_.gameObject)
        {
            i = 0;
        }
        if (obj == path_b_.message_dispatcher_.gameObject)
        {
            i = 1;
        }
        if (obj == path_c_.message_dispatcher_.gameObject)
        {
            i = 2;
        }

        setOption(i);
        slowmo.FinishEvent();
    }

    void setOption(int option)
    {
        int current_id = ski_controller_.getCurrentFeatureSectionID();

        // In section 2 and above the button index is shifted down by one. For example, B (1)
        // becomes branch 0 and C (2) becomes branch 1, matching the two buttons offered there.
        bool allow_return_ = current_id <= 1;

        if(!allow_return_)
            option -= 1;


        ski_controller_.spline_follower_.branch_choice_ = option;
    }
}
