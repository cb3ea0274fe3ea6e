using UnityEngine;

// Keeps exactly one child of this object active, plus the children listed in always_on_top_.
public class ExclusiveChild : CustomMonoBehaviour
{
	// the child to show: the inspector value is shown from Start on, later values switch in the next Update
	public Transform switch_object_;
	// children left as they are when the current child changes
	public Transform[] always_on_top_;

	Transform current_transform_;

	//---------------------------------------------------------------------
	public Transform CurrentTransform
	{
		get { return current_transform_; }
	}

	//---------------------------------------------------------------------
	void Start()
	{
		if (switch_object_)
		{
			setChildActive(switch_object_);
		}
	}

	//---------------------------------------------------------------------
	void Update()
	{
		if (switch_object_ && switch_object_ != current_transform_)
		{
			setChildActive(switch_object_);
		}
	}

	//---------------------------------------------------------------------
	// Shows child at once and hides the other children (but those on top).
	public void setChildActive(Transform child)
	{
		switch_object_ = child;
		current_transform_ = child;
		for (int i = 0; i < MyTransform.childCount; ++i)
		{
			Transform other = MyTransform.GetChild(i);
			if (other != child && !isOnTop(other))
			{
				other.gameObject.SetActive(false);
			}
		}
		if (child)
		{
			child.gameObject.SetActive(true);
		}
	}

	//---------------------------------------------------------------------
	bool isOnTop(Transform child)
	{
		return always_on_top_ != null && ArrayUtil.ArrayContains(always_on_top_, child);
	}
}
