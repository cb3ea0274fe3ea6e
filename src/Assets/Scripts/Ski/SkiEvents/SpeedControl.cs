/*
 * Keeps feature_'s per-path enabled flags in step with its path trick lists. It draws a "SkiSpeed"
 * editor icon at its first child, or at itself when it has no children.
 */
using UnityEngine;

public class SpeedControl : CustomMonoBehaviour {
	public SimpleSpline	my_spline_;
	public int path_id_;
	public FeatureDesc feature_;

	public Transform[] choice_transforms_;
	public bool allow_updown_trick_controll_;
	public int NumChoices{get{ return choice_transforms_ != null ? choice_transforms_.Length : 0; }}

	// Use this for initialization
	public void Awake () {
		SpeedControl temp = MySpeedControl;

		my_spline_ = GetComponent<SimpleSpline>();

		if(feature_)
		{
			// A missing flag array, or one whose length differs from path_trick_lists_, is resized
			// and every entry is set to true. An array of the right length keeps its values; for
			// example, three paths flagged true, false, true stay that way.
			if(feature_.choice_enabled_transforms_ == null || feature_.choice_enabled_transforms_.Length != feature_.path_trick_lists_.Length)
			{
				ArrayUtil.SetSize(ref feature_.choice_enabled_transforms_, feature_.path_trick_lists_.Length);
				for(int i=0; i<feature_.path_trick_lists_.Length; i++ )
				{
					feature_.choice_enabled_transforms_[i] = true;
				}
			}
			// When the scene reports all paths enabled, every flag is forced to true whatever it
			// held before.
			if(ComponentSingleton<SkiRaceGameScene>.Instance.AllPathsEnabled)
			{
				for(int i=0; i<feature_.path_trick_lists_.Length; i++ )
				{
					feature_.choice_enabled_transforms_[i] = true;
				}
			}
		}
	}
	
	private void OnDrawGizmos() {
		if(enabled) {
			Transform drawPosition = MyTransform.childCount > 0 ? MyTransform.GetChild(0) : null;
			if(drawPosition == null)
			{
				drawPosition = MyTransform;
			}
			Vector3 rightOffset= drawPosition.right * 0.1f;
			if (Camera.current) 
			{
				rightOffset = Camera.current.transform.right * 0.1f + 
					Camera.current.transform.up*0.1f;
			}
			Gizmos.DrawIcon(drawPosition.position+rightOffset, "SkiSpeed");
		}
	}	
}
