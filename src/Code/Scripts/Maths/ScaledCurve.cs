using UnityEngine;
using System;

/// <summary>
/// Scales input for evaluation by multiplying with in_ and the output with out_;
/// </summary>
[Serializable]
public class ScaledCurve
{
  public AnimationCurve curve_;
  public float scale_in_ = 1.0f;
  public float scale_out_ = 1.0f;

  public ScaledCurve()
  {
    // Default curve is flat at 1 across [0,1], so Evaluate returns scale_out_ there until a real
    // curve is assigned.
    curve_ = AnimationCurve.Linear(0, 1, 1, 1);
  }
  public ScaledCurve(AnimationCurve curve, float in_, float out_)
  {
    curve_ = curve;
    scale_in_ = in_;
    scale_out_ = out_;
  }

  public float Evaluate(float time)
  {
    return curve_.Evaluate(time * scale_in_) * scale_out_;
  }
  public float EvaluateMirrored(float time)
  {
    // The curve is sampled at the magnitude and the sign of time is put back, e.g. time -2,
    // scale_in_ 0.5 gives -curve(1) * scale_out_; time 0 takes the negative sign.
    return curve_.Evaluate(Mathf.Abs(time * scale_in_)) * scale_out_ * (time > 0.0f ? 1.0f : -1.0f);
  }
}
