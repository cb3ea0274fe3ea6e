using UnityEngine;

/// <summary>
/// Maps spline progress to a parameter value through a curve. The default is the identity: 0 gives
/// 0 and 1 gives 1, with scale 1.
/// </summary>
[System.Serializable]
public class SkiAnimEventParam {
	public SkiAnimationDesc param_desc_;
	public ScaledCurve		param_curve_;

	public SkiAnimEventParam()
	{
		param_desc_  = null;
		param_curve_ = new ScaledCurve(AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f), 1.0f, 1.0f);
	}
}

public class SkiAnimEvent : CustomMonoBehaviour {
	//We can set the values from 2 different methods.
	//either by being attached to a SimpleSpline or SplinePoint or by being attached and being part of a parent hiearchy
	//anyways we should have a private var for each of the 2 variables
	
	private SkiAnimEvent	attached_parent_SkiAnimEvent_;
	private SimpleSpline	attached_spline_;
	private SplinePoint		attached_control_point_;

	public SkiTrickDesc	trick_filter_;
	public SkiAnimEventParam[] params_;
	private SkiAnimEvent[] anim_variations_events_;
	
	public int NumParams {get{ return params_ != null ? params_.Length : 0; } }
	public int NumVariations {get{ return anim_variations_events_ != null ? anim_variations_events_.Length : 0; } }
	
	
	private void Awake () {
		SkiAnimEvent temp = MySkiAnimEvent;

		attached_spline_ = GetComponent<SimpleSpline>();
		attached_control_point_ = GetComponent<SplinePoint>();
		
		//if no spline and only a control point present, try to insert the event into parent hiearchy
		if(!attached_spline_ && attached_control_point_ && MyTransform.parent)
		{
			attached_parent_SkiAnimEvent_ = MyTransform.parent.GetComponent<SkiAnimEvent>();
			if (!attached_parent_SkiAnimEvent_)
			{
				attached_parent_SkiAnimEvent_ = MyTransform.parent.gameObject.AddComponent<SkiAnimEvent>();
			}
		}
	}
	
	private void Start () {
		//seek the whole hiearchy for SkiAnimEvent effectors which will be included in updating via setting anim params
		//they will be only used as attached when one is found in this anims hiearchy
		anim_variations_events_ = GetComponentsInChildren<SkiAnimEvent>();
	}
	
	
	public void SetAnimParams(SimpleAnimationController controller, float spline_progress, float cp_progress, SkiTrickDesc chosen_trick, string debug_path) {
		// A null filter accepts every trick.
		if(trick_filter_ != null && trick_filter_ != chosen_trick)
		{
			return;
		}

		for(int i=0; i<NumParams; i++)
		{
			if(!params_[i].param_desc_)
			{
				continue;
			}
			// Passing string.Empty turns logging off.
			if(debug_path != string.Empty)
			{
				StaticDbg.__LOG("on object (" + name + ") paramDesc(" + params_[i].param_desc_.name + ") param id(" + params_[i].param_desc_.param_name_ +") atSpline(" + debug_path + ")");
			}
			params_[i].param_desc_.setParamValue(controller, params_[i].param_curve_.Evaluate(spline_progress), spline_progress);
		}
		
		//go further down hiearchy
		for(int i=0; i<NumVariations; i++)
		{
			// Children are only visited from an event with its own spline, and only inside the
			// child's span from its control point to the next one.
			if(anim_variations_events_[i] != this && attached_spline_ && FloatUtil.IsBetween(spline_progress, anim_variations_events_[i].getMinSplinePrecentage(), anim_variations_events_[i].getMaxSplinePrecentage()))
			{
				// The child receives cp_progress as both arguments, so its curves are driven by
				// control-point progress.
				anim_variations_events_[i].SetAnimParams(controller, cp_progress, cp_progress, chosen_trick, debug_path);
			}
		}
	}
	
	public float getMinSplinePrecentage()
	{
		if(attached_control_point_)
		{
			return attached_control_point_.DistancePrecentage;
		}
		// Without a control point both bounds are 0.
		return 0.0f;
	} 
	
	public float getMaxSplinePrecentage()
	{
		if(attached_control_point_)
		{
			// The 0.0001 floor keeps the span non-empty: min 0.4 with distance 0 gives 0.4 to
			// 0.4001.
			return getMinSplinePrecentage() + Mathf.Max(attached_control_point_.SplineDistanceToNext, 0.0001f);
		}
		return 0.0f;
	} 
	
	private void OnDrawGizmos() {
		if(enabled) {
			Vector3 rightOffset=MyTransform.right * 0.1f;
			if (Camera.current) 
			{
				rightOffset = Camera.current.transform.right*0.1f + 
					Camera.current.transform.up * 0.1f;
			}
			Gizmos.DrawIcon(MyTransform.position+rightOffset, "SkiAnim");		
		}
	}

}
