/*
 * Drives `Time.timeScale` over the life of a `TimedEvent`. It records the scale when the event
 * starts. Each update sets the scale from `ConstTimeFac` when that is positive, otherwise from the
 * curve at normalized or absolute elapsed time. The recorded scale is restored on finish or
 * disable, and every value is clamped to 0..100.
 */
using UnityEngine;


public class Slowmo : TimedEvent
{
    
    /// <summary>
    /// Shared by all instances. It holds the `Time.time` of the last update, so two updates in one
    /// frame trigger the warning.
    /// </summary>
    static float double_slowmo_warning_ = 0;
    /// <summary>
    /// Default curve eases from scale 1 to 0.2 over normalized time 0..1.
    /// </summary>
    public AnimationCurve slowmo_time_factor_ = AnimationCurve.EaseInOut(0, 1, 1, 0.2f);
    float entrance_time_scale_;
    float entrance_time_step_;
    public bool use_absoloute_time_ = false;
    public float ConstTimeFac = -1;
        
	public void setTimeCurve(float time, AnimationCurve time_curve)
    {
        event_finish_time_ = time;
        slowmo_time_factor_ = time_curve;
    }

    protected override void EventStart()
    {
        entrance_time_scale_ = Time.timeScale;
        entrance_time_step_ = Time.fixedDeltaTime;
    }

    protected override void EventUpdate()
    {

        if (ConstTimeFac > 0)
        {
            setTimeScale(ConstTimeFac );
        }
        else
        {

            // Example: `event_finish_time_` 2 and 1 s elapsed evaluates the curve at 0.5.
            setTimeScale(slowmo_time_factor_.Evaluate(use_absoloute_time_ ? current_event_time_ : current_event_time_ / event_finish_time_));
        }
        if (double_slowmo_warning_ == Time.time)
        {
            Debug.LogWarning(" Double Slowmo Update!!" + name);
        }
        double_slowmo_warning_ = Time.time;
    }

    protected override void EventFinish()
    {
        setTimeScale(entrance_time_scale_);
    }

    /// <summary>
    /// Writes only when the value changes.
    /// </summary>
    void setTimeScale(float scale)
    {
        if (scale != Time.timeScale)
        {
            Time.timeScale = Mathf.Clamp(scale, 0, 100);
        }
    }

    void OnDisable()
    {
        setTimeScale(entrance_time_scale_);
    }
}
