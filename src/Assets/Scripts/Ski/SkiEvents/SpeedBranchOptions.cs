/*
 * Chooses which outgoing spline a skier takes at the end of this spline, using the
 * SpeedBranchEntry components on its out connections, kept in out-connection order. When no
 * default_path_ is set, Awake falls back to the first out connection. Only when the scene has a
 * marker prefab does Awake extend the spline by four points and place a marker near its new end.
 */
using UnityEngine;

public class SpeedBranchOptions : CustomMonoBehaviour {

	//the actual spline response to be enabled disabled
	[HideInInspector]
	public SimpleSpline my_spline_;
	public SimpleSpline default_path_;
	//the spline endPoints with condition structures

	private SimpleSpline[] 			connected_splines_;
	/// <summary>
	/// Null when no out connection carries a SpeedBranchEntry; getBranch then returns
	/// default_path_.
	/// </summary>
	private SpeedBranchEntry[] 		spline_branch_entry_;
	private GameObject test_marker_;
	
	public float NumSplineBranches{get{ return spline_branch_entry_ != null ? spline_branch_entry_.Length : 0; }}


	void Awake () {
		SpeedBranchOptions temp = MySpeedBranchOptions;
		my_spline_ = GetComponent<SimpleSpline>();	
		if(!my_spline_)
		{
			Debug.LogError( name + " has no spline");
			return;
		}
		connected_splines_ = my_spline_.out_connections_;
		if(my_spline_.NumOutConnections <= 0)
		{
			Debug.LogError("Spline " + my_spline_.name + " branch has no out connections!");
		}

		if(default_path_ == null && my_spline_.NumOutConnections > 0)
		{
			default_path_ = connected_splines_[0];
		}
		
		for(int i=0; i<connected_splines_.Length; i++)
		{
			SpeedBranchEntry entry = connected_splines_[i].GetComponent<SpeedBranchEntry>();
			if(entry)
			{
				ArrayUtil.ArrayAdd(ref spline_branch_entry_, entry);
			}
		}
		
		if(my_spline_ && ComponentSingleton<SkiRaceGameScene>.Instance.marker_prefab_)
		{
			insert4PositionsAtEndOfSpline(my_spline_); //dirty hack to emulate 2s prewind pos
			// Once the four points are added, this is the second of them, and the marker faces
			// along the spline at that point.
			Transform splineEnd = my_spline_.LastPoint.PrevPoint.PrevPoint.MyTransform;
			test_marker_ = Instantiate(ComponentSingleton<SkiRaceGameScene>.Instance.marker_prefab_, 
					splineEnd.position, 
					Quaternion.LookRotation(my_spline_.LastPoint.PrevPoint.PrevPoint.getLinSplineFroward(0), Vector3.up)) as GameObject;
		}
	}
	
	/// <summary>
	/// The first entry whose speed and trick both match wins. Otherwise the last entry whose speed
	/// matched is returned, and if none matched, default_path_. Example: entry A has range 0 to 3
	/// and trick X, entry B has range 2 to 5 and no tricks; at speed 2.5 with trick Y both speeds
	/// match but no trick does, so B is returned.
	/// </summary>
	public SimpleSpline getBranch(float speed, SkiTrickDesc trick)
	{
		if(NumSplineBranches <= 0)
		{
			return (default_path_);
		}
		
		SimpleSpline defaultSpline_ = default_path_;
		
		//check branch_choice array if spline option is valid 
		//if true
		//	return spline
		for(int i=0; i<NumSplineBranches; i++)
		{
			if(spline_branch_entry_[i].ValidSpeed(speed))
			{
				if(spline_branch_entry_[i].ValidTrick(trick))
				{
					return (spline_branch_entry_[i].my_spline_);
				}
				defaultSpline_ = spline_branch_entry_[i].my_spline_;
			}
		}
		
		return defaultSpline_;
	}
	
	public void setMarkerActive(bool set_avtive)
	{
		if(test_marker_)
		{
			test_marker_.SetActive(set_avtive);
		}
	}

	/// <summary>
	/// Each pass clones the current last point, so the four copies form a chain. Each copy is
	/// shifted by 0.08 of that point's getLinSplineBackwards(0) vector and given free tangents of
	/// plus and minus 0.1 of that shift. setSplinePoints then reapplies the whole point list.
	/// </summary>
	private void insert4PositionsAtEndOfSpline(SimpleSpline spline)
	{
		for(int i=0; i<4; i++)
		{
			//add last point
			Vector3 nextTango = spline.LastPoint.getLinSplineBackwardsVec(0) * 0.5f;
			Vector3 prevTango = spline.LastPoint.getLinSplineBackwards(0) * 0.08f; 
			if(i == 0 && spline.LastPoint)
			{
				// Only the original last point is made smooth, before the first copy is cloned
				// from it.
				spline.LastPoint.setTanType(TangentType.Smooth);
			}
			SplinePoint tempNew = Instantiate(spline.LastPoint, spline.LastPoint.MyTransform.position, spline.LastPoint.MyTransform.rotation) as SplinePoint;
			tempNew.MyTransform.parent = spline.transform;
			tempNew.MyTransform.position	-= prevTango;
			tempNew.setTanType(TangentType.Free);
			tempNew.next_tan_ = prevTango * -0.1f;
			tempNew.prev_tan_ = prevTango * 0.1f;
			spline.AddPoint(tempNew, spline.NumPoints);
		}
		spline.setSplinePoints(spline.spline_points_);
	}
	
	private void OnDrawGizmos() {
		if(enabled) {
			// The icon goes at the last child when there is one, offset toward the camera's left,
			// unlike the other event icons.
			Transform drawPosition = MyTransform.childCount > 0 ? MyTransform.GetChild(MyTransform.childCount -1) : null;
			if(drawPosition == null)
			{
				drawPosition = MyTransform;
			}
			Vector3 rightOffset= drawPosition.right * 0.1f;
			if (Camera.current) 
			{
				rightOffset = Camera.current.transform.right * -0.1f + 
					Camera.current.transform.up*0.1f;
			}
			Gizmos.DrawIcon(drawPosition.position+rightOffset, "SkiBranch");
		}
	}
}
