using UnityEngine;

// Base of the game's scripts: cached own transform/game object and component helpers.
public class CustomMonoBehaviour : MonoBehaviour
{
	Transform my_transform_;
	GameObject my_game_object_;

	SkiAnimEvent my_ski_anim_event_;
	SpeedControl my_speed_control_;
	SpeedBranchOptions my_speed_branch_options_;
	RailBalanceEvent my_rail_balance_event_;

	//---------------------------------------------------------------------
	public Transform MyTransform
	{
		get
		{
			if (my_transform_ == null)
			{
				my_transform_ = transform;
			}
			return my_transform_;
		}
	}

	//---------------------------------------------------------------------
	public GameObject MyGameObject
	{
		get
		{
			if (my_game_object_ == null)
			{
				my_game_object_ = gameObject;
			}
			return my_game_object_;
		}
	}

	//---------------------------------------------------------------------
	// Ski events on this object; looked up again while there is none (they are added at run time).
	public SkiAnimEvent MySkiAnimEvent
	{
		get
		{
			if (!my_ski_anim_event_)
			{
				my_ski_anim_event_ = GetComponent<SkiAnimEvent>();
			}
			return my_ski_anim_event_;
		}
	}

	public SpeedControl MySpeedControl
	{
		get
		{
			if (!my_speed_control_)
			{
				my_speed_control_ = GetComponent<SpeedControl>();
			}
			return my_speed_control_;
		}
	}

	public SpeedBranchOptions MySpeedBranchOptions
	{
		get
		{
			if (!my_speed_branch_options_)
			{
				my_speed_branch_options_ = GetComponent<SpeedBranchOptions>();
			}
			return my_speed_branch_options_;
		}
	}

	public RailBalanceEvent MyRailBalanceEvent
	{
		get
		{
			if (!my_rail_balance_event_)
			{
				my_rail_balance_event_ = GetComponent<RailBalanceEvent>();
			}
			return my_rail_balance_event_;
		}
	}

	//---------------------------------------------------------------------
	// The T on obj; added when missing and add is set.
	public static T GetComponent<T>(GameObject obj, bool add = false) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component == null && add)
		{
			component = obj.AddComponent<T>();
		}
		return component;
	}

	//---------------------------------------------------------------------
	// The first T on this object or below it, inactive children included unless only_active.
	public T GetComponentInChildren<T>(bool only_active) where T : Component
	{
		return GetComponentInChildren<T>(MyGameObject, only_active);
	}

	public static T GetComponentInChildren<T>(GameObject obj, bool only_active) where T : Component
	{
		T[] found = obj.GetComponentsInChildren<T>(!only_active);
		return found.Length > 0 ? found[0] : null;
	}

	//---------------------------------------------------------------------
	// The first T on trans or up its parents.
	public static T FindComponentInParent<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	//---------------------------------------------------------------------
	// A new object named name under parent, with a T.
	public T createGameObject<T>(string name, Transform parent) where T : Component
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		return obj.AddComponent<T>();
	}

	//---------------------------------------------------------------------
	// Shifts the children of obj by offset in world space (obj itself stays).
	public static void MoveChildren(GameObject obj, Vector3 offset)
	{
		Transform parent = obj.transform;
		for (int i = 0; i < parent.childCount; ++i)
		{
			parent.GetChild(i).position += offset;
		}
	}
}
