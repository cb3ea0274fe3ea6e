/*
 * Marks a rail spot in the scene and draws a "SkiRail" editor icon there, nudged toward the scene
 * camera's right and up when a camera is rendering.
 */
using UnityEngine;

public class RailBalanceEvent : CustomMonoBehaviour {
		
	public void Awake () {
		RailBalanceEvent temp = MyRailBalanceEvent;
	}

	private void OnDrawGizmos() {
		if(enabled) {
			Vector3 rightOffset=MyTransform.right * 0.1f;
			if (Camera.current) 
			{
				rightOffset = Camera.current.transform.right * 0.1f + 
					Camera.current.transform.up*0.1f;
			}
			Gizmos.DrawIcon(MyTransform.position+rightOffset, "SkiRail"); 
		}
	}
}
