// Stand-in for NGUI's IgnoreTimeScale, UITweener and TweenPosition/Alpha/Scale/Color (plug-in not available here).
using UnityEngine;

// A clock of real (unscaled) time, advanced by whoever calls UpdateRealTimeDelta/updateAccess once a frame.
public class IgnoreTimeScale : MonoBehaviour
{
    float real_time_;
    float real_time_delta_;

    public float realTime { get { return real_time_; } }
    public float realTimeDelta { get { return real_time_delta_; } }

    protected virtual void OnEnable()
    {
        real_time_ = Time.realtimeSinceStartup;
        real_time_delta_ = 0f;
    }

    // Steps longer than a second (e.g. across a pause) count as one second.
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        real_time_delta_ = Mathf.Clamp(now - real_time_, 0f, 1f);
        real_time_ = now;
        return real_time_delta_;
    }

    public void updateAccess()
    {
        UpdateRealTimeDelta();
    }
}

// Runs its factor 0->1 (Play(true)) or 1->0 (Play(false)) over duration seconds of real time after delay,
// calls onFinished at the end and then disables itself (unless onFinished started it again).
public abstract class UITweener : IgnoreTimeScale
{
    public delegate void OnFinished(UITweener tween);

    public OnFinished onFinished;
    public float duration = 1f;
    public float delay = 0f;

    float factor_;
    float direction_ = 1f;
    bool started_;
    float start_time_;

    protected abstract void Sample(float factor);

    public void Play(bool forward)
    {
        direction_ = forward ? 1f : -1f;
        if (!started_)
        {
            Begin();
        }
        enabled = true;
    }

    public void Reset()
    {
        started_ = false;
        factor_ = direction_ < 0f ? 1f : 0f;
        Sample(factor_);
    }

    void Begin()
    {
        started_ = true;
        start_time_ = Time.realtimeSinceStartup + delay;
    }

    // Within a hair of the end counts as there (float clocks add up unevenly).
    bool AtEnd()
    {
        return direction_ > 0f ? factor_ >= 0.9999f : factor_ <= 0.0001f;
    }

    protected void OnDisable()
    {
        started_ = false;
    }

    /// <summary>
    /// This runs each tween once and linearly only. NGUI's UITweener can also loop or ping-pong
    /// (its style) and ease (its method).
    /// </summary>
    protected void Update()
    {
        float delta = UpdateRealTimeDelta();
        if (!started_)
        {
            Begin();
        }
        if (realTime < start_time_)
        {
            return;
        }
        delta = Mathf.Min(delta, realTime - start_time_);
        factor_ = duration > 0f ? factor_ + direction_ * delta / duration : (direction_ > 0f ? 1f : 0f);
        if (!AtEnd())
        {
            Sample(factor_);
            return;
        }
        factor_ = direction_ > 0f ? 1f : 0f;
        Sample(factor_);
        if (onFinished != null)
        {
            onFinished(this);
        }
        if (AtEnd())
        {
            enabled = false;
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

// Fades the UIPanel on its object, else the first widget on it or below it.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.alpha = a;
            return;
        }
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null)
        {
            widget.alpha = a;
        }
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = Color.Lerp(from, to, factor);
        }
    }
}
