/*
 * Each frame, keeps the pause object's active state matching the race scene's pause-available
 * flag, changing it only on a mismatch and skipping frames when either is missing.
 */
using UnityEngine;

public class PauseController : CustomMonoBehaviour {

	public GameObject pause_obj_;

	void Update()
	{
		if (ComponentSingleton<SkiRaceGameScene>.Instance && pause_obj_)
		{
			bool pause_available = ComponentSingleton<SkiRaceGameScene>.Instance.is_pause_avaliable_;

			if(!pause_obj_.activeInHierarchy && pause_available)
			{
				pause_obj_.SetActive(true);
			}else if (pause_obj_.activeInHierarchy && !pause_available)
			{
				pause_obj_.SetActive(false);
			}
		}
	}

}
