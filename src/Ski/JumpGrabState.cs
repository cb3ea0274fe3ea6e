/*
 * While enabled, pushes a full or zero grab to the SkiController each frame depending on grab
 * input. It adds up the seconds that input is held. It latches hit_grab_ once the controller's
 * grab factor reaches 0.9. All results are reset on enable, and on disable the last grab factor is
 * kept in grab_overshoot_.
 */
using UnityEngine;

public class JumpGrabState : CustomMonoBehaviour 
{

    SkiController ski_controller_;
        
    public float grab_time_ = 0;
    public float grab_overshoot_ = 0;
    public bool hit_grab_ = false;
    
	public GameObject grab_btn_;

	private bool grab_input_ = false;


	// Use this for initialization
	void Awake () 
    {
        ski_controller_ = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_;
    }
	
    void OnEnable()
    {
        hit_grab_ = false;
        grab_input_ = false;
        grab_time_ = 0;
        grab_overshoot_ = 0;
    }

    void OnDisable()
    {
        // The factor is read before setGrab(0) clears it, so grab_overshoot_ holds its value at
        // the moment the state ended.
        grab_overshoot_ = ski_controller_.grab_factor_;
        ski_controller_.setGrab(0, true);
    }


	// Update is called once per frame
	void Update () 
    {


        // Only frames with the grab held add time, in scaled game time.
        if (grab_input_)
            grab_time_ += Time.deltaTime;
        
        if (grab_input_)
            ski_controller_.setGrab(1f, true);
        else
            ski_controller_.setGrab(0f, true);
        
        // Once set, hit_grab_ stays true until the next OnEnable, even if the factor drops again.
        if (ski_controller_.grab_factor_ >= 0.9)
        {
            hit_grab_ = true;
        }
	}


    void grabOn()
    {
		grab_input_ = true;
    }

    void grabOff()
    {
		grab_input_ = false;
    }

    public void beginGrabPhase(bool start)
    {
    }

    public float getGrabTime()
    {
        return grab_time_;
    }
}
