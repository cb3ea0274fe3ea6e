/*
 * Copies and compares AnimationCurves by their keyframes and wrap modes, and builds stepped curves
 * from keyframes.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CurveUtills
{
  public static AnimationCurve CloneCurve(AnimationCurve src)
  {
    var keyframes = default(Keyframe[]);

    if (src.keys.Length > 0)
    {
      keyframes = new Keyframe[src.keys.Length];
      // Keyframe is a struct, so the clone shares no keyframe data with src. A source with no keys
      // gives a default-constructed curve.
      src.keys.CopyTo(keyframes, 0);
    }

    var curve = keyframes != null ? new AnimationCurve(keyframes) : new AnimationCurve();
    curve.postWrapMode = src.postWrapMode;
    curve.preWrapMode = src.preWrapMode;
    return curve;
  }

  public static bool CompareValues(AnimationCurve a, AnimationCurve b)
  {
    return
      a.postWrapMode == b.postWrapMode &&
      a.preWrapMode == b.preWrapMode &&
      CompareKeyframes(a.keys, b.keys);
  }

  public static bool CompareKeyframe(Keyframe a, Keyframe b)
  {
    // Exact float equality, so keys that differ by rounding compare unequal.
    return
      a.inTangent == b.inTangent &&
      a.outTangent == b.outTangent &&
      a.tangentMode == b.tangentMode &&
      a.time == b.time &&
      a.value == b.value;
  }

  public static bool CompareKeyframes(Keyframe[] a, Keyframe[] b)
  {
    if(a == null && b == null)
    {
      return true;
    }
    else if(a == null || b == null || a.Length != b.Length)
    {
      return false;
    }

    for(int i = 0; i < a.Length; ++i)
    {
      if(!CompareKeyframe(a[i], b[i]))
      {
        return false;
      }
    }

    return true;
  }

  public static AnimationCurve ConstLinAnimationCurve(params Keyframe[] Keyframes)
  {
    for (int i = 0; i < Keyframes.Length; ++i)
    {
      // An infinite in-tangent makes each segment hold the earlier key's value until the next key,
      // producing steps. A passed array is modified in place.
      Keyframes[i].inTangent = float.PositiveInfinity;
    }

    return new AnimationCurve(Keyframes);
  }

}
