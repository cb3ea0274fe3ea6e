/*
 * Spline control point parented under a SimpleSpline. The spline assigns its index and distance
 * through SetPointInfo. The point resolves its neighbours from the spline's point array, and at
 * either end it crosses into connected splines through their in or out connections. Tangents
 * depend on interpolation_type_: zero for Linear, recomputed from the neighbours for Smooth, and
 * otherwise stored in next_tan_/prev_tan_. Awake and OnDestroy keep the spline's point list in
 * step when points are created or destroyed at runtime. The cached next_point_/prev_point_ feed
 * the distance-to-neighbour properties.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SplinePoint : CustomMonoBehaviour
{
  public float[] equalized_prec_;
  public float distance_;
  public float prev_to_next_distance_factor_; 
//INTERPOLATION
  public TangentType interpolation_type_ = TangentType.Smooth;

  public float smooth_weight_ = 0.33f;


  public int index_ = -1;

  public Vector3 next_tan_ = Vector3.zero;
  public Vector3 prev_tan_ = Vector3.zero;
  public Vector3 spline_forward_ = Vector3.zero;

  public SimpleSpline parent_spline_;
  public SplinePoint next_point_;
  public SplinePoint prev_point_;

  public static float cp_gizmo_size_ = 0.1f;

  public SimpleSpline Spline
  {
    get
    {
      // Looked up lazily from the transform's parent and cached. With no parent this stays null.
      if (!parent_spline_)
        parent_spline_ = MyTransform.parent ? MyTransform.parent.GetComponent<SimpleSpline>() : null;

      return parent_spline_;
    }
  }

  public SplinePoint NextPoint
  {
    get
    {
      // Re-resolves on every access and also refreshes the cached field, which
      // SplineDistanceToNext reads directly.
      next_point_ = getNextSplinePoint(Spline.default_Next_connection_);
      return next_point_;
    }
  }

  public SplinePoint PrevPoint
  {
    get
    {
      prev_point_ = getPrevSplinePoint(Spline.default_prev_connection_);
      return prev_point_;
    }
  }

  /// <summary>
  /// Position of this point on the current Spline.
  /// networking conections are not counted and would return -1.
  /// </summary>
  public int SplineIndex
  {
    get
    {
      // -1 means unassigned, so the spline is asked to recompute its point indices before index_
      // is returned.
      if (index_ == -1)
      {
        Spline.setPointIndecies();
      }
      return index_;
    }
  }

  /// <summary>
  /// distance in spline units from the beginning of the spline to this point
  /// networking conections are not counted and would return 0.
  /// </summary>
  public float SplineDistance
  {
    get { return distance_; }
  }

  /// <summary>
  /// distance in spline units from this to the next point with networking conections beeing counted.
  /// </summary>
  public float SplineDistanceToNext
  {
    // Reads the cached next_point_ and not NextPoint, so it reflects whatever was last resolved or
    // set by SetPointInfo.
    get { return next_point_.SplineDistance - distance_; }
  }

  /// <summary>
  /// distance in spline units from the last point to this with networking conections beeing counted.
  /// </summary>
  public float SplineDistanceToPrev
  {
    get { return distance_ - prev_point_.SplineDistance; }
  }

  public float SplineDistanceNextToPrevFactor
  {
    get { return prev_to_next_distance_factor_; }
  }

  public float DistancePrecentage
  {
    // Fraction of the whole spline length. Example: distance 25 on a 100-unit spline gives 0.25.
    // ClampNoZero keeps a zero-length spline from dividing by zero.
    get { return distance_/FloatUtil.ClampNoZero(Spline.spline_distance_); }
  }

  public float DistanceToNextPrecentage
  {
    get { return NextPoint.DistancePrecentage - DistancePrecentage; }
  }

  public float DistanceToPrevPrecentage
  {
    get { return DistancePrecentage - PrevPoint.DistancePrecentage; }
  }

  //needed for live / ingame updating
  public void Awake()
  {
    // A point that already has an index (for example one copied at runtime) is reinserted after
    // that index and the spline is flagged dirty. The cached neighbours are then cleared and
    // re-resolved, because reading the properties refreshes the caches.
    if (index_ != -1)
    {
      Spline.AddPoint(this, index_ + 1);
      Spline.IsDirty = true;
      next_point_ = null;
      prev_point_ = null;

      // set up again 
      var next_p = NextPoint;
      var prev_p = PrevPoint;
    }
  }

  public void OnDestroy()
  {
    if (Spline)
    {
      Spline.RemovePoint(this);
      Spline.IsDirty = true;
    }
  }

  public void SetPointInfo(SimpleSpline parent_spline, int index, float distance)
  {
    parent_spline_ = parent_spline;
    index_ = index;
    distance_ = distance;

    // On the first call the neighbours default to this point, so both neighbour distances come out
    // as 0.
    if (prev_point_ == null)
    {
      prev_point_ = this;
    }
    if (next_point_ == null)
    {
      next_point_ = this;
    }

    name = "cp_" + index;


    // Relative position between the neighbours. Example: 2 units to prev and 6 to next gives 2 / 8
    // = 0.25. With both at 0 the ClampNoZero divisor yields 0.
    prev_to_next_distance_factor_ = Mathf.Clamp01(SplineDistanceToPrev / FloatUtil.ClampNoZero(SplineDistanceToPrev + SplineDistanceToNext));
    // Blends the incoming segment direction (from the previous point toward this spline's branch)
    // into the outgoing one, weighted by the factor above.
    spline_forward_ = Vector3.Slerp(
        prev_point_.getLinSplineFroward(prev_point_.Spline.getOutConectionIndex(Spline)),
        getLinSplineFroward(Spline.default_Next_connection_), prev_to_next_distance_factor_);
  }

  public void setTanType(TangentType tan_type)
  {
    bool new_is_free = tan_type == TangentType.Free || tan_type == TangentType.Free_Seperate;
    bool old_is_free = interpolation_type_ == TangentType.Free || interpolation_type_ == TangentType.Free_Seperate;
    // Only a switch from a non-free type into a free type seeds the stored tangents. Moving
    // between free types, or out of them, keeps what is stored.
    if (!old_is_free && new_is_free)
    {
      next_tan_ = Vector3.Lerp(
        (getPrevSplinePoint(Spline.default_prev_connection_).getLinSplineFrowardVec(this)),
        getLinSplineFrowardVec(Spline.default_Next_connection_), 0.5f
        ) * smooth_weight_;

      // When the averaged incoming and outgoing vectors cancel out, the unit direction from the
      // previous point to this one is used instead.
      if (VectorUtil.isZero(next_tan_))
      {
        next_tan_ = PrevPoint.getLinSplineFroward(this);
      }
      prev_tan_ = - next_tan_;
    }
    interpolation_type_ = tan_type;
  }

  public Vector3 getTanNext(int prev_branch_id, int next_branch_id)
  {
    if (interpolation_type_ == TangentType.Linear)
      return Vector3.zero;

    if (interpolation_type_ == TangentType.Smooth)
    {
      return getSmothedTangent(prev_branch_id, next_branch_id);
    }
    return next_tan_;
  }

  public Vector3 getTanPrev(int prev_branch_id, int next_branch_id)
  {
    if (interpolation_type_ == TangentType.Linear)
      return Vector3.zero;

    if (interpolation_type_ == TangentType.Smooth)
    {
      return -getSmothedTangent(prev_branch_id, next_branch_id);
    }
    return prev_tan_;
  }

  Vector3 getSmothedTangent(int prev_branch_id, int next_branch_id)
  {
    // a is the incoming segment and b the outgoing one, both scaled by smooth_weight_. Example:
    // collinear segments of length 3 and 6 with weight 0.33 give a = 0.99, b = 1.98 and the
    // midpoint c = 1.485, before VectorUtil.ClampMin is applied.
    Vector3 a = getPrevSplinePoint(prev_branch_id).getLinSplineFrowardVec(this) * smooth_weight_;
    Vector3 b = getLinSplineFrowardVec(next_branch_id)*smooth_weight_;
    Vector3 c = Vector3.Lerp(a, b, 0.5f);
    return VectorUtil.ClampMin(c, a, b);
  }

  public Vector3 getPos()
  {
    return MyTransform.position;
  }

  public Vector3 getUp()
  {
    return MyTransform.up;
  }

  public Vector3 getSplineFroward()
  {
    return spline_forward_;
  }
  
  public Vector3 getLinSplineFroward(int branch_id)
  {
    // Unit direction. The Vec variants below return the unnormalized segment vector.
    return (getNextSplinePoint(branch_id).getPos() - getPos()).normalized;
  }

  public Vector3 getLinSplineFroward(SplinePoint to_point)
  {
    return (to_point.getPos() - getPos()).normalized;
  }

  public Vector3 getLinSplineFrowardVec(int branch_id)
  {
    return getNextSplinePoint(branch_id).getPos() - getPos();
  }

  public Vector3 getLinSplineFrowardVec(SplinePoint to_point)
  {
    return to_point.getPos() - getPos();
  }

  public Vector3 getLinSplineBackwards(int branch_id)
  {
    return (getPrevSplinePoint(branch_id).getPos() - getPos()).normalized;
  }

  public Vector3 getLinSplineBackwardsVec(int branch_id)
  {
    return getPrevSplinePoint(branch_id).getPos() - getPos();
  }

  public SplinePoint getNextSplinePoint(int branch_id_)
  {
    // At the last point with outgoing connections, the branch id (clamped to the valid range)
    // picks a connected spline and its first point is returned. Otherwise the index + 1 is
    // clamped, so an unconnected last point returns itself.
    if (SplineIndex == Spline.NumPoints - 1 && Spline.NumOutConnections > 0)
    {

      return Spline.out_connections_[ArrayUtil.clampIndex(branch_id_, Spline.NumOutConnections - 1, false)].FirstPoint;
    }
    return Spline.spline_points_[ArrayUtil.clampIndex(SplineIndex + 1, Spline.NumPoints - 1, false)];
  }

  public SplinePoint getPrevSplinePoint(int branch_id_)
  {
    // Mirror of getNextSplinePoint: the first point steps into an incoming spline's last point, or
    // returns itself when there are no incoming connections.
    if (SplineIndex == 0 && Spline.NumInConnections > 0)
    {
      return Spline.in_connections_[ArrayUtil.clampIndex(branch_id_, Spline.NumInConnections - 1, false)].LastPoint;
    }

    return Spline.spline_points_[ArrayUtil.clampIndex(SplineIndex - 1, Spline.NumPoints - 1, false)];
  }

  public float[] getEqualizedPrecToNextPoint(int branch_id_)
  {
    // When the next point lies on another spline, the per-branch table on the spline is used, with
    // the branch id clamped into its length.
    if (getNextSplinePoint(branch_id_).Spline != Spline && Spline.NumOutConnections > 0)
    {
      return Spline.branch_prec_[ArrayUtil.clampLength(branch_id_, Spline.branch_prec_.Length)];
    }
    return equalized_prec_;
  }

  //DRAWING
  void OnDrawGizmos()
  {
    if (enabled)
    {
      // The first point is drawn yellow. The small green sphere above each point shows its up
      // direction.
      Gizmos.color = (index_ == 0) ? Color.yellow : Color.white;
      Gizmos.DrawSphere(transform.position, cp_gizmo_size_);
      Gizmos.color = Color.green;
      Gizmos.DrawSphere(transform.position + transform.up * (cp_gizmo_size_ * 1.2f), cp_gizmo_size_ * .5f);
    }
    else
    {
      StaticDbg.__LOG(name + " is not enabled ");
      // A disabled point is logged and then forced back to enabled whenever gizmos are drawn.
      enabled = true;
    }

  }

}
