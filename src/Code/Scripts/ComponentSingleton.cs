using UnityEngine;

// A component of which the scene holds one; reached through Instance.
public class ComponentSingleton<T> : CustomMonoBehaviour where T : Component
{
	static T instance_;

	//---------------------------------------------------------------------
	// The registered instance; looked up in the scene while none has registered, null when there is none.
	public static T Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = Object.FindObjectOfType(typeof(T)) as T;
			}
			return instance_;
		}
	}

	//---------------------------------------------------------------------
	public virtual void Awake()
	{
		instance_ = this as T;
	}
}
