/*
 * Base component that times an event in real seconds and calls subclass hooks. `Start` calls
 * `EventStart`, and each `Update` adds elapsed time and calls `EventUpdate`. Once the time passes
 * `event_finish_time_`, unless `unending_` is set, `FinishEvent` disables the component, calls
 * `EventFinish` and notifies listeners with this instance. It can also destroy the component after
 * one second.
 */
using UnityEngine;

public class TimedEvent : MonoBehaviour
{
    public float event_finish_time_ = 1.0f;
    protected bool update_timer_ = true;
    public bool unending_ = false;
    public bool destroy_on_finish_ = false;
    protected float current_event_time_ = 0f;
    TimedEventDelegate OnFinishedDelegate;

    public void addOnFinishedDelegate(TimedEventDelegate listener)
    {
        OnFinishedDelegate += listener;
    }
    public void removeOnFinishedDelegate(TimedEventDelegate listener)
    {
        OnFinishedDelegate -= listener;
    }

    protected virtual void EventUpdate()
    {

    }

    protected virtual void EventStart()
    {
       
    }

    protected virtual void EventFinish()
    {
 
    }

    public void setTimer(float time, TimedEventDelegate timed_event, bool behaviour_enabled)
    {
        setTimer(time, timed_event);
        enabled = behaviour_enabled;
    }

    /// <summary>
    /// Replaces every existing listener with the given one; null leaves none.
    /// </summary>
    public void setTimer(float time, TimedEventDelegate timed_event)
    {
        OnFinishedDelegate = null;
        event_finish_time_ = time;
        if (timed_event != null)
        {
            addOnFinishedDelegate(timed_event);
        }
       
    }

    void Start()
    {
        EventStart();
    }

    void Update()
    {
    
        if (Time.timeScale == 0 || !update_timer_)
        {
            return;
        }
        // Dividing by `timeScale` recovers real time. At scale 0.5 a `deltaTime` of 0.008 adds
        // 0.016. At scale 0 the timer pauses, which avoids dividing by zero.
        current_event_time_ += Time.deltaTime * (1.0f /Time.timeScale);
        EventUpdate();

        if (!unending_ && current_event_time_ > event_finish_time_)
        {
            FinishEvent();
        }
       
    }

    /// <summary>
    /// Disabling stops `Update`, and resetting the time makes re-enabling count from zero.
    /// `EventStart` is not called again, because Unity runs `Start` once.
    /// </summary>
    public void FinishEvent()
    {
        enabled = false;
        current_event_time_ = 0f;
        EventFinish();
        if (OnFinishedDelegate != null)
        {
            OnFinishedDelegate.Invoke(this);
        }

        if (destroy_on_finish_)
        {
            Destroy(this,1f);
        }
    }
}
