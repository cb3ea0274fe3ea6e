/*
 * Describes one outgoing branch spline by the speed range and the tricks that select it. On Awake
 * it adds a SpeedBranchOptions to each spline feeding into it that lacks one.
 */
using UnityEngine;

public class SpeedBranchEntry : CustomMonoBehaviour {
	public SkiTrickDesc[] allowed_tricks_;
	[HideInInspector]
	public SimpleSpline my_spline_;

	public FloatRange	speed_branch_range_ = new FloatRange(0.0f, 3.0f);
	
	public float NumTricks{get{ return allowed_tricks_ != null ? allowed_tricks_.Length : 0; }}


	void Awake () {
		my_spline_ = GetComponent<SimpleSpline>();
		for(int i=0; i<my_spline_.NumInConnections; i++)
		{
			if(my_spline_.in_connections_[i].GetComponent<SpeedBranchOptions>() == null)
			{
				my_spline_.in_connections_[i].gameObject.AddComponent<SpeedBranchOptions>();
			}
		}
	}

	public bool ValidSpeed(float speed_)
	{
		return speed_branch_range_.isInRange(speed_);
	}
	
	public bool ValidTrick(SkiTrickDesc desc)
	{
		// A null or empty trick list matches no trick, so such an entry can only be picked as a
		// speed-only fallback in SpeedBranchOptions.getBranch.
		return (NumTricks > 0) ? ArrayUtil.ArrayContains(allowed_tricks_, desc) : false;
	}
} 
