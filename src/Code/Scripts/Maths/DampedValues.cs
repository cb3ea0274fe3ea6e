using UnityEngine;
using System;

/// <summary>
/// Damps any float value over many frames.
/// </summary>
[Serializable]
public class FloatDamp
{
  public float damp_t_;
  private float damp_vel_;
  private float value_;

  public FloatDamp()
  {
    damp_t_ = 0.0f;
    damp_vel_ = 0.0f;
    value_ = 0.0f;
  }

  public FloatDamp(float damp_t, float initial_value_)
  {
    damp_t_ = damp_t;
    damp_vel_ = 0.0f;
    value_ = initial_value_;
  }

  public float DampVel
  {
    get { return damp_vel_; }
  }

  public float Value
  {
    get { return value_; }
    // Assigning Value moves one damped step toward it rather than setting it.
    set { Update(value); }
  }

  public float Update(float target)
  {
    // SmoothDamp with no delta uses Unity's frame time, so call this once per frame for the
    // intended damp time.
    value_ = Mathf.SmoothDamp(value_, target, ref damp_vel_, damp_t_);
    return value_;
  }

  public float Update(float target, float delta)
  {
    // Passes float.MaxValue so speed is not capped, and uses the caller's delta instead of the
    // frame time.
    value_ = Mathf.SmoothDamp(value_, target, ref damp_vel_, damp_t_, float.MaxValue, delta);
    return value_;
  }

  public void Reset(float target)
  {
    Reset(target, 0.0f);
  }

  public void Reset(float target, float vel)
  {
    value_ = target;
    // Restores the value and velocity directly, with no damping step. Use this to snap, because
    // assigning Value only moves one step.
    damp_vel_ = vel;
  }
}

/// <summary>
/// Damps any float angle value over many frames.
/// </summary>
[Serializable]
public class FloatAngleDamp
{
  public float damp_t_;

  private float damp_vel_;
  private float value_;

  public float Value
  {
    get { return value_; }
    set { Update(value); }
  }

  public float Update(float target)
  {
    // SmoothDampAngle takes the shortest way round, so 350 toward 10 moves up through 360 instead
    // of down.
    value_ = Mathf.SmoothDampAngle(value_, target, ref damp_vel_, damp_t_);
    return value_;
  }

  public void Reset(float target)
  {
    value_ = target;
    damp_vel_ = 0.0f;
  }

}

/// <summary>
/// Interpolates from one vector to another by damping the current value towards a new value over many frames.
/// Similar to lerp but not linear.
/// </summary>
[Serializable]
public class Vector3Damp
{
  public float damp_t_;

  private Vector3 damp_vel_ = Vector3.zero;
  private Vector3 value_ = Vector3.zero;

  public Vector3 Value
  {
    get { return value_; }
    // Assigning steps toward the target. Call Reset to jump there.
    set { Update(value); }
  }

  public Vector3 Update(Vector3 target)
  {
    value_ = Vector3.SmoothDamp(value_, target, ref damp_vel_, damp_t_);
    return value_;
  }

  public void Reset(Vector3 target)
  {
    value_ = target;
    damp_vel_ = Vector3.zero;
  }
}
