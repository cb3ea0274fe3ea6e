/*
 * Static helpers for scalar maths (division guards, range factors, inclusive tests, symmetric
 * clamping and a four-point cubic), plus FloatRange, which wraps a min/max pair and sends its
 * factor queries through FloatUtil.getFactorBetween.
 */
using UnityEngine;

/// <summary>
/// Static float utilities
/// </summary>
public static class FloatUtil
{
  public static float ClampNoZero(float clamp)
  {
    // Returns any nonzero input unchanged. Zero becomes -0.00001f, because the inner test clamp >
    // 0 is false whenever clamp == 0. Callers use this so that dividing by it never divides by
    // exactly zero.
    return clamp == 0.0f ? clamp > 0 ? 0.00001f : -0.00001f : clamp;
  }

  /// <summary>
  /// Catmull-Rom cubic in Horner form: it passes through p_1 at factor 0 and p_2 at factor 1, and
  /// each tangent is half the difference of its neighbours. Example: points 0, 1, 2, 3 give m0 = 1
  /// and m3 = m4 = 0, so the result is factor + 1, and factor 0.5 yields 1.5.
  /// </summary>
  public static float getHermitePoint(float factor, float p_0, float p_1, float p_2, float p_3)
  {

    float m0 = (p_2 - p_0)*0.5f;
    float m1 = (p_1 - p_2);
    float m2 = m0 + m1;
    float m3 = m2 + m1 + (p_3 - p_1)*0.5f;
    float m4 = m2 + m3;
    return (((m3 *factor - m4) * factor + m0 ) * factor + p_1);
  }

  public static float getFactorBetween(float evaluate, float first, float second, bool clamp = true)
  {

    // Example: evaluate 5 between 0 and 10 gives 0.5. When first == second, the divisor is
    // -0.00001f, so the unclamped result is huge and the clamped one is 0 or 1.
    return clamp ? Mathf.Clamp01((evaluate - first)/ClampNoZero(second - first)) :
      (evaluate - first) / ClampNoZero(second - first);
  }

  public static bool IsBetween(float evaluate, float a, float b)
  {
    return evaluate >= Mathf.Min(a, b) && evaluate <= Mathf.Max(a, b);
  }

  public static float ClampMirror(float clamp_value, float clamp)
  {
    // Clamps into [-clamp, clamp]. With clamp 5, an input of 7 gives 5 and -7 gives -5.
    return clamp_value < -clamp || clamp_value > clamp ? clamp_value < -clamp ? -clamp : clamp : clamp_value;
  }
}

/// <summary>
/// Instance of a float range with max and minimum values. Can also get interpolated or center values.
/// </summary>
[System.Serializable]
public class FloatRange
{
  public float min_;
  public float max_  = 1.0f;

  public FloatRange(float min, float max)
  {
    min_ = min;
    max_ = max;
  }

  public FloatRange()
  {
    min_ = 0.0f;
    max_ = 1.0f;
  }

  public void SetRange(float min, float max)
  {

    min_ = min;
    max_ = max;
  }

  public bool isInRange(float f_value, bool include_equal = true)
  {
    return include_equal ? (f_value >= min_ && f_value <= max_) : (f_value > min_ && f_value < max_);
  }

  public float getClamped(float f_value)
  {
    return Mathf.Clamp(f_value, min_, max_);
  }

  public float getCenter()
  {
    return Mathf.Lerp(min_, max_, 0.5f);
  }
  public float getAtFactor(float factor)
  {
    return Mathf.Lerp(min_, max_, factor);
  }

  public float getRange()
  {
    return max_ - min_;
  }

  public float getFactorBetween(float f_value)
  {
    return FloatUtil.getFactorBetween(f_value, min_, max_, true);
  }

  public float getFactorFromCenter(float f_value)
  {
    // Degenerate range: an exact hit on the single value is the centre (0), and anything else
    // counts as fully off-centre (1).
    if(min_ == max_)
    {
      return f_value == min_ ? 0 : 1;

    }

    float value_offset = f_value - min_;
    // Returns 0 at the centre and 1 at either bound, clamped beyond them. Example with min 0 and
    // max 10: 7.5 gives |7.5 - 5| / 5 = 0.5.
    return Mathf.Clamp01(Mathf.Abs((value_offset - (getCenter() - min_))) / (getRange() * 0.5f));
  }
}
