/*
 * Deactivates its object when its level is at or above the current platform's MaxObjectLevel;
 * otherwise it just disables itself.
 */
using UnityEngine;

public class CullPlatform : CustomMonoBehaviour{
	public AllowedLevel Level_;

	// Update is called once per frame
	void Update () {
		if( !RuntimeQualityManager.instance_ ){
			return;
		}
		if(Level_>= RuntimeQualityManager.instance_.current_platform_config_.MaxObjectLevel){
			MyGameObject.SetActive(false);
		}
		else{
			enabled = false;
		}

	}
}
