/*
 * Holds an ordered list of SplinePoint children and the lengths derived from them, links splines
 * into a directed graph of in and out connections, and evaluates curve segments defined by four
 * points. initSpline gives each point its index and cumulative distance and measures each segment
 * with getDistance, which also fills that point's equalized parameter table. It then measures the
 * branch segments from the last point into each out connection. Bezier segments are built from two
 * positions and their tangents; other types pass the four positions to Hermite evaluation.
 * SplineSample4 keeps a sliding window of four consecutive points, possibly spanning connected
 * splines, which these sampling functions consume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SimpleSpline : CustomMonoBehaviour
{
    public SplineType	spline_type_ = SplineType.Bezier;
    public SplinePoint[]	spline_points_;

    public SimpleSpline[] in_connections_;
    public SimpleSpline[] out_connections_;

    public int default_Next_connection_;
    public int default_prev_connection_;
    
    /// <summary>
    /// Step passed to the distance functions when measuring each segment.
    /// </summary>
    public float			spline_lod_		= .01f;

    /// <summary>
    /// Speed factor by progress along this spline, a constant 1 by default.
    /// </summary>
    public AnimationCurve spline_speed_ = AnimationCurve.Linear(0, 1, 1, 1);

    //--calculated data
    public float spline_distance_;
    /// <summary>
    /// Length of the segment from LastPoint into each out connection, indexed like
    /// out_connections_.
    /// </summary>
    public float[] branch_distances_;
    /// <summary>
    /// Equalized parameter tables for those branch segments, with the same indexing.
    /// </summary>
    public float[][] branch_prec_;

    public bool IsDirty = false;

    public int NumOutConnections { get { return out_connections_!=null? out_connections_.Length : 0; } }
    public int NumInConnections { get { return in_connections_!=null? in_connections_.Length : 0; } }

    public SplinePoint   FirstPoint { get { return spline_points_[0]; } }
    public SplinePoint	 LastPoint { get { return spline_points_[spline_points_.Length - 1]; } }
    public int NumPoints { get { return spline_points_!=null? spline_points_.Length : 0; } }

    //--init
    //--------------------------------------------------------------------------
    public void Awake()
    {
        IsDirty = true;
        // The points are the SplinePoint components found under this object.
        setSplinePoints(GetComponentsInChildren<SplinePoint>());
    }
    
    public void OnDestroy()
    {
        // Passing true also removes this spline from each neighbour's arrays, so no other spline
        // keeps a link to the destroyed one.
        removeAllConnections(true);
    }

    //--buildup
    //--------------------------------------------------------------------------
    public void setSplinePoints(SplinePoint[] spline_points)
    {
        spline_points_ = spline_points;
        initSpline();
    }

    /// <summary>
    /// Example: three points with segments 2 and 3 long get distances 0, 2 and 5, and
    /// spline_distance_ is 5. The last point's segment leads out of the spline, so it is measured,
    /// which fills its equalized_prec_, but it is not added to the total.
    /// </summary>
    private void initSpline()
    {
        if (NumPoints <= 0)
        {
            createDefaultPoints();
        }

        float dist = 0;

        for (int i = 0; i < spline_points_.Length; i++)
        {
            spline_points_[i].SetPointInfo(this, i, dist);
            SplinePoint p_1 = spline_points_[i];
            SplinePoint p_0 = p_1.PrevPoint;
            SplinePoint p_2 = p_1.getNextSplinePoint(i);
            SplinePoint p_3 = p_2.NextPoint;
            float this_dist = getDistance(spline_lod_, p_0, p_1, p_2, p_3, out spline_points_[i].equalized_prec_);
            if (i != spline_points_.Length - 1)
            {
                dist += this_dist;
            }
        }
        spline_distance_ = dist;

        // Branch lengths depend on LastPoint and its neighbours, so they are measured after the
        // points are set up.
        calculateConnectionDistances();
    }

    private void createDefaultPoints()
    {
        SplinePoint[] spls =
        {
            createGameObject<SplinePoint>("cp_1", MyTransform),
            createGameObject<SplinePoint>("cp_2", MyTransform)
        };
        // The second point starts one unit along the first point's forward so that the default
        // segment has non-zero length.
        spls[1].MyTransform.position = spls[0].MyTransform.position + spls[0].MyTransform.forward;
        spline_points_ = spls;
    }

    //--editor
    //--------------------------------------------------------------------------
    public void RemoveAllPoints(bool delete)
    {
        if (NumPoints <= 0)
		    return;

	    if (delete)
        {
		    for (int i = 0; i < NumPoints; i++)
                DestroyImmediate(spline_points_[i]);
	    }

	    spline_points_ = null;
    }

    public void RemovePoint(SplinePoint point)
    {
        if (NumPoints <= 0)
            return;

        ArrayUtil.ArrayRemove(ref spline_points_, point);
        setPointIndecies();
    }

    public void AddPoint(SplinePoint point, int index)
    {
        ArrayUtil.ArrayInsert(ref spline_points_, point, index);
        setPointIndecies();
    }

    /// <summary>
    /// Only names and indices are refreshed; distances and tables stay as they were until
    /// setSplinePoints runs initSpline again.
    /// </summary>
    public void setPointIndecies()
    {
        for (int i = 0; i < NumPoints; i++)
        {
            spline_points_[i].name = "cp_" + i;
            spline_points_[i].index_ = i;
        }
    }

    
    /// <summary>
    /// Cuts the spline at point by cloning its whole object at point's position and rotation. The
    /// original keeps the points before point, and the clone keeps the copies of point and
    /// everything after it. Example: five points split at index 2 leave the original with points 0
    /// and 1 and the clone with copies of 2, 3 and 4. Splitting at the first point returns null and
    /// changes nothing.
    /// </summary>
    public static SimpleSpline splitSplineAtPoint(SplinePoint point)
    {
        SimpleSpline other = point.Spline;
        if (point == other.FirstPoint)
        {
            return null;
        }
        Vector3 split_offset = other.MyTransform.position - point.MyTransform.position;
        GameObject new_obj =
            Instantiate(other.gameObject, point.MyTransform.position, point.MyTransform.rotation) as GameObject;

        MoveChildren(new_obj, split_offset);

        SimpleSpline new_SS = new_obj.GetComponent<SimpleSpline>();
        // The clone starts with copies of the original's connection arrays, which are cleared here
        // before the links for the split are set up.
        new_SS.removeAllConnections(true);

        //--split control points
        int arrayIndex = point.SplineIndex;
        SplinePoint[] points_1 = new SplinePoint[other.NumPoints - arrayIndex];
        SplinePoint[] points_2 = new SplinePoint[arrayIndex];
        int cnt = 0;
        for (int i = arrayIndex; i < other.NumPoints; i++)
        {
            points_1[cnt] = other.spline_points_[i];
            cnt++;
        }
        for (int i = 0; i < arrayIndex; i++)
        {
            points_2[i] = new_SS.spline_points_[i];
        }

        // Each point is taken out of the array before its object is destroyed, so the array holds
        // no destroyed entry afterwards.
        for (int i = 0; i < points_1.Length; i++)
        {
            other.RemovePoint(points_1[i]);            
            DestroyImmediate(points_1[i].gameObject);
        }
        for (int i = 0; i < points_2.Length; i++)
        {
            new_SS.RemovePoint(points_2[i]);
            DestroyImmediate(points_2[i].gameObject);
        }

        // Running initSpline again recomputes distances, tables and branch lengths for both
        // halves.
        other.setSplinePoints(other.spline_points_);
        new_SS.setSplinePoints(new_SS.spline_points_);

        //--correct connections
        //--------------------------------------------------------------------------
        //--move out connections
        if (other.NumOutConnections > 0)
        {
            // The list is copied first because removeOutConnection shrinks other.out_connections_
            // during the loop. The connections move to the clone because the clone now holds the
            // end of the spline, where branching happens.
            SimpleSpline[] out_con = new SimpleSpline[other.NumOutConnections];
            other.out_connections_.CopyTo(out_con, 0);
            for (int i = 0; i < out_con.Length; i++)
            {
                other.removeOutConnection(out_con[i], true);
                new_SS.addOutConnection(out_con[i], true);
            }
        }
        //--add new in connection (this is always only one)
        new_SS.addInConnection(other, true);

        other.IsDirty		= true;
        new_SS.IsDirty		= true;

        return new_SS;
    }

    /// <summary>
    /// Each branch segment runs from LastPoint to the point getNextSplinePoint returns for branch
    /// i, with the previous point and the point after as outer neighbours.
    /// </summary>
    public void calculateConnectionDistances()
    {
        if (NumOutConnections <= 0) return;

        branch_distances_ = new float[NumOutConnections];
        branch_prec_ = new float[NumOutConnections][];
        for (int i = 0; i < NumOutConnections; i++)
        {
            SplinePoint p_1 = LastPoint;
            SplinePoint p_0 = p_1.PrevPoint;
            SplinePoint p_2 = p_1.getNextSplinePoint(i);
            SplinePoint p_3 = p_2.NextPoint;
            branch_distances_[i] = getDistance(spline_lod_, p_0, p_1, p_2, p_3, out branch_prec_[i]);
        }
    }
    
    //--extern connections
    //--------------------------------------------------------------------------
    public bool CorrectConnections()
    {
        // Repairs the link graph so that each connection is known at both ends. Null entries are
        // dropped, and any spline listed here that does not list this one back gets it added.
        // Links are only ever added to the other side, never removed. Returns true when anything
        // changed.
        bool result = false;
        if (NumInConnections > 0)
        {
            // After a removal, --i revisits the same slot, which now holds the following entry.
            for (int i = 0; i < NumInConnections; i++)
            {
                if (in_connections_[i] == null)                                                             //--if container is a non spline: remove container
                { ArrayUtil.ArrayRemove(ref in_connections_, i); --i; result = true; }
                else if (in_connections_[i].NumOutConnections <= 0||                                         //--if there is no out connection on other spline
                    !ArrayUtil.ArrayContains(in_connections_[i].out_connections_, this))  //--if other spline doesnt have connection to this
                { ArrayUtil.ArrayAdd(ref in_connections_[i].out_connections_, this, false); result = true; }       //--create out connection on other
            }
        }
        
        if (NumOutConnections > 0)
        {
            for (int i = 0; i < NumOutConnections; i++)
            {
                if (out_connections_[i] == null)                                                             //--if container is a non spline: remove container
                { ArrayUtil.ArrayRemove(ref out_connections_, i); --i; result = true; }
                else if (out_connections_[i].NumInConnections <= 0||                                         //--if there is no in connection on other spline
                    !ArrayUtil.ArrayContains(out_connections_[i].in_connections_, this))  //--if other spline doesnt have connection to this
                { ArrayUtil.ArrayAdd(ref out_connections_[i].in_connections_, this, false); result = true; }       //--create in connection on other
            }
        }
        return result;
    }

    /// <summary>
    /// With the flag set, the reverse link on spline is made with the flag cleared, so the paired
    /// methods call each other only once.
    /// </summary>
    public void addInConnection(SimpleSpline spline, bool add_self_to_connections_)
    {
        if(add_self_to_connections_) spline.addOutConnection(this, false);
        ArrayUtil.ArrayAdd(ref in_connections_, spline, true);
    }
	
    public void removeInConnection(SimpleSpline spline, bool remove_self_from_connections_)
    {
        if (NumInConnections <= 0) return;
        // Same pairing as the add methods: the other side is updated with the flag cleared.
        if (remove_self_from_connections_) spline.removeOutConnection(this, false);
        ArrayUtil.ArrayRemove(ref in_connections_, spline);
    }

    public void addOutConnection(SimpleSpline spline, bool add_self_to_connections_)
    {
        if (add_self_to_connections_) spline.addInConnection(this, false);
        ArrayUtil.ArrayAdd(ref out_connections_, spline, true);
    }
	
    public void removeOutConnection(SimpleSpline spline, bool remove_self_from_connections_)
    {
        if (NumOutConnections <= 0) return;
        if (remove_self_from_connections_) spline.removeInConnection(this, false);
        ArrayUtil.ArrayRemove(ref out_connections_, spline);
    }

    /// <summary>
    /// Iterates from the end because each removal shrinks the array; the i &lt; Num check ends the
    /// loop if one removal shortened it by more than one entry.
    /// </summary>
    public void removeAllConnections(bool remove_self_from_connections_)
    {
        for (int i = NumInConnections-1; i >=0 && i < NumInConnections; i--)
        {
            removeInConnection(in_connections_[i], remove_self_from_connections_);
        }
        for (int i = NumOutConnections - 1; i >= 0 && i < NumOutConnections; i--)
        {
            removeOutConnection(out_connections_[i], remove_self_from_connections_);
        }
    }

    
	public int getOutConectionIndex(SimpleSpline spline)
	{
        // Returns -1 for this spline itself or when there are no out connections; otherwise it
        // returns the slot reported by ArrayUtil.ArrayIndex.
        if (NumOutConnections <= 0 || spline == this) 
			return -1;

		return ArrayUtil.ArrayIndex(out_connections_, spline);
	}
	
    public int getInConectionIndex(SimpleSpline spline)
	{
        if (NumInConnections <= 0 || spline == this) 
			return -1;

		return ArrayUtil.ArrayIndex(in_connections_, spline);
	}

    public SimpleSpline getInConnectionAtIndex(int index)
    {
        if (index >= 0 && index < NumInConnections) return in_connections_[index];
        return null;
    }

    public SimpleSpline getOutConnectionAtIndex(int index)
    {
        if (index >= 0 && index < NumOutConnections) return out_connections_[index];
        return null;
    }

    public float getOutConnectionDistance(SimpleSpline spline)
    {
        if (NumOutConnections <= 0) return 0;
        return branch_distances_[getOutConectionIndex(spline)];
    }

    /// <summary>
    /// For two points on this spline, the result is the difference of their cumulative distances;
    /// example: points at 2 and 5 give 3. Otherwise the points are treated as the ends of a branch
    /// segment, and the branch length from p_1's spline to p_2's spline is returned.
    /// </summary>
    public float getDistanceFromTo(SplinePoint p_1, SplinePoint p_2)
    {
        if (p_1.Spline == this && p_2.Spline == this)
        {
            return p_2.distance_ - p_1.distance_;
        }
        return p_1.Spline.getOutConnectionDistance(p_2.Spline);
    }
    //--------------------------------------------------------------------------
    //--SAMPLING SPLINES
    //--------------------------------------------------------------------------
    public static bool GetSamplePoints(
        SplinePoint p_1, SplinePoint p_2, SplinePoint p_3, SplinePoint p_4,
        out Vector3 v_1, out Vector3 v_2, out Vector3 v_3, out Vector3 v_4)
    {
        // The segment runs from p_2 to p_3. For Bezier, its control points are those two positions
        // plus p_2's outgoing and p_3's incoming tangent. The connection indices passed with them
        // are -1 when the neighbour is on the same spline, and otherwise its slot in the in or out
        // connections. For other types, the four positions pass through unchanged.
        if (p_2.Spline.spline_type_ == SplineType.Bezier)
        {
            v_1 = p_2.MyTransform.position;
            v_2 = v_1 + p_2.getTanNext(
                p_2.Spline.getInConectionIndex(p_1.Spline),
                p_2.Spline.getOutConectionIndex(p_3.Spline));
            v_4 = p_3.MyTransform.position;
            v_3 = v_4 + p_3.getTanPrev(
                p_3.Spline.getInConectionIndex(p_2.Spline),
                p_3.Spline.getOutConectionIndex(p_4.Spline));
        }
        else
        {
            v_1 = p_1.MyTransform.position;
            v_2 = p_2.MyTransform.position;
            v_3 = p_3.MyTransform.position;
            v_4 = p_4.MyTransform.position;
        }
        return true;
    }

    public static Vector3 GetSample(float f, SplinePoint p_1, SplinePoint p_2, SplinePoint p_3, SplinePoint p_4)
    {
        Vector3 v_1, v_2, v_3, v_4;
        GetSamplePoints(p_1, p_2, p_3, p_4, out v_1, out v_2, out v_3, out v_4);
        return GetSample(p_2.Spline.spline_type_, f, v_1, v_2, v_3, v_4);
    }

    public static Vector3 GetSample(SplineType type, float f, Vector3 v_1, Vector3 v_2, Vector3 v_3, Vector3 v_4)
    {
        // Any type other than Bezier falls through to Hermite evaluation.
        if (type == SplineType.Bezier)
        {
            return VectorUtil.getBezierPoint(f, v_1, v_2, v_3, v_4);
        }
        else//--catmull
        {
            return VectorUtil.getHermitePoint(f, v_1, v_2, v_3, v_4);
        }
    }

    /// <summary>
    /// Measures one segment built the same way as in GetSample, and also returns its equalized
    /// parameter table.
    /// </summary>
    public static float getDistance(float step, SplinePoint p_1, SplinePoint p_2, SplinePoint p_3, SplinePoint p_4, out float[] equalized_prec )
    {
        Vector3 v_1, v_2, v_3, v_4;
        GetSamplePoints(p_1, p_2, p_3, p_4, out v_1, out v_2, out v_3, out v_4);
        return getDistance(p_2.Spline.spline_type_, step, v_1, v_2, v_3, v_4, out equalized_prec);
    }

    public static float getDistance(SplineType type, float step, Vector3 v_1, Vector3 v_2, Vector3 v_3, Vector3 v_4, out float[] equalized_prec)
    {
        if (type == SplineType.Bezier)
        {
            return VectorUtil.getBezierDistance(step, v_1, v_2, v_3, v_4, out equalized_prec);
        }
        else//--catmull
        {
            return VectorUtil.getHermiteDistance(step, v_1, v_2, v_3, v_4, out equalized_prec);
        }
    }

    /// <summary>
    /// Maps a raw fraction through an equalized table. The search starts at cache_index and wraps
    /// around, so calls with slowly growing input usually match at the first slot tried. On a
    /// match, cache_index is updated and the result is prev plus 1/length times the factor
    /// FloatUtil.getFactorBetween gives for non_equalized between prev and next; a table of 10
    /// entries, for example, gives a step of 0.1. A null or empty table, or an input that no pair
    /// brackets, returns the input unchanged.
    /// </summary>
    public static float getEaualizedPrec(float[] equalized_steps, float non_equalized, ref int cache_index)
    {
        if(equalized_steps == null || equalized_steps.Length <= 0)
        {
            return non_equalized;
        }

        int prec_length = equalized_steps.Length;
        // A cached index outside the table, for example one left from a longer table, restarts the
        // search at 0.
        bool do_reset = cache_index < 0 || cache_index > prec_length;
        if (do_reset)
        {
            cache_index = 0;
        }
        
        for (int i = 0; i < prec_length; i++)
        {
            // Wraps an index past the end back to the start of the table.
            int index = cache_index + i >= prec_length ? cache_index + i - prec_length : cache_index + i;
            // The last entry is skipped because no entry follows it to form a pair.
            if(index == prec_length-1)
            {
                continue;
            }
            float prev = 0;
            float next = 0;
            ArrayUtil.Get2ItemsAtIndex(ref equalized_steps, index, out prev, out next);
            if (non_equalized >= prev && non_equalized <= next)
            {
                cache_index = index;
                float step = 1f/(prec_length);
                return prev + step * FloatUtil.getFactorBetween(non_equalized, prev, next);
            }
        }
        return non_equalized;
    }

    //--EDITOR DRAW
    private void OnDrawGizmos()
    {
        // A disabled spline is re-enabled here and skips drawing for that call only.
        if (!enabled)
        {
            enabled = true;
            return;
        }
        if (NumPoints <= 0) return;
        
        Gizmos.color = Color.gray;
        // Gray lines join the last point to the first point of each out connection.
        for (int i = 0; i < NumOutConnections; i++)
        {
            Gizmos.DrawLine(LastPoint.getPos(), out_connections_[i].FirstPoint.getPos());
        }

        Matrix4x4 gizmo_matrix = Gizmos.matrix;
        gizmo_matrix.SetRow(2, new Vector4(SplinePoint.cp_gizmo_size_, SplinePoint.cp_gizmo_size_, SplinePoint.cp_gizmo_size_, 1));
        Gizmos.matrix = gizmo_matrix;
        Vector3 offset = FirstPoint.MyTransform.up * .3f + FirstPoint.MyTransform.right * .3f;
        // When a scene camera is present, the icon is offset along the camera's up instead of the
        // first point's up and right.
        if(Camera.current != null) offset = Camera.current.transform.up*.3f;
        Gizmos.DrawIcon(FirstPoint.MyTransform.position + offset, "Spline", true);
        Gizmos.color = Color.white;
        // White lines join each point to its NextPoint.
        for (int i = 0; i < NumPoints-1; i++)
        {
            Gizmos.DrawLine(spline_points_[i].getPos(), spline_points_[i].NextPoint.getPos());
        }
    }
}

/// <summary>
/// Wraps a single SplinePoint so the window can step from it forward or backward through a chosen
/// branch.
/// </summary>
public class IndexedSplinePosition
{
    public SplinePoint	point_;

    public IndexedSplinePosition() {}
    
    public void Set(SplinePoint point)
    {    
        point_ = point;
    }

    public SplinePoint GetNext(int branch_id)
    {
        return point_.getNextSplinePoint(branch_id);
    }
    public SplinePoint GetPrev(int branch_id)
    {
        return point_.getPrevSplinePoint(branch_id);
    }
}


/// <summary>
/// Sliding window of four consecutive points, Prev, Current, Next and Last. The segment being
/// travelled is Current→Next, and the outer two points act as neighbours for sampling. Each step
/// shifts every slot by one and fetches one new end point.
/// </summary>
public class SplineSample4
{
    /// <summary>
    /// Branch index used for forward steps; it stays -1 until a branch is chosen.
    /// </summary>
    public int out_branch_id_ = -1;
    public int in_branch_id_ = -1;


    private IndexedSplinePosition p_0 = new IndexedSplinePosition();
    public SplinePoint Prev { get { return p_0.point_; } }

    private IndexedSplinePosition p_1 = new IndexedSplinePosition();
    public SplinePoint Current { get { return p_1.point_; } }
    
    private IndexedSplinePosition p_2 = new IndexedSplinePosition();
    public SplinePoint Next { get { return p_2.point_; } }


    private IndexedSplinePosition p_3 = new IndexedSplinePosition();
    public SplinePoint Last { get { return p_3.point_; } }

    /// <summary>
    /// The window counts as finished when stepping forward from Next returns Next itself.
    /// </summary>
    public bool HasMoreSamples { get { return p_2.GetNext(out_branch_id_) != p_2.point_; } }
    /// <summary>
    /// Fills the window around spline_point: Prev comes through the spline's
    /// default_prev_connection_, Next and Last through out_branch_id_, so out_branch_id_ must be
    /// set beforehand.
    /// </summary>
    public void init(SplinePoint spline_point)
    {
        p_1.Set(spline_point);
        p_0.Set(p_1.GetPrev(spline_point.Spline.default_prev_connection_));
        p_2.Set(p_1.GetNext(out_branch_id_));
        p_3.Set(p_2.GetNext(out_branch_id_));
    }

    /// <summary>
    /// Example: a window A, B, C, D becomes B, C, D, E, where E is the point after D for branch_id.
    /// </summary>
    public void setNextBuffer(int branch_id)
    {
        out_branch_id_ = branch_id;
        p_0.Set(p_1.point_);
        p_1.Set(p_2.point_);
        p_2.Set(p_3.point_);
        p_3.Set(p_3.GetNext(out_branch_id_));
    }

    /// <summary>
    /// Mirror of setNextBuffer: Last is dropped and a new Prev is fetched through branch_id.
    /// </summary>
    public void setPrevBuffer(int branch_id)
    {
        in_branch_id_ = branch_id;
        p_3.Set(p_2.point_);
        p_2.Set(p_1.point_);
        p_1.Set(p_0.point_);        
        p_0.Set(p_0.GetPrev(in_branch_id_));
    }

    /// <summary>
    /// Length of Current→Next from getDistanceFromTo, passed through FloatUtil.ClampNoZero before
    /// the follower divides by it.
    /// </summary>
    public float getSampleDistance()
    {
        return FloatUtil.ClampNoZero(
            p_1.point_.Spline.getDistanceFromTo(p_1.point_, p_2.point_)
        );
    }
}
