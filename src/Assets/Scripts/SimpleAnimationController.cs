/*
 * Wraps an Animator with keyed parameters. A caller gets one AnimationParamKey per parameter or
 * layer from getAnimationParamKey, then setValue stores a float on the key and pushes it to the
 * Animator. It goes out as a layer weight, bool, int or float, depending on the key's types. Keys
 * are cached by type and name. A value set while no Animator is assigned stays on the key and is
 * only pushed by a later setValue, because SetAnimator does not reapply values.
 */
using System.Collections.Generic;
using UnityEngine;

// A handle to one animator parameter or layer, keeping the value last set.
public class AnimationParamKey
{
	public string name_;
	public AnimParamType param_type_;
	public AnimParamValueType value_type_;
	// the layer's index for a layer blend, else -1
	public int layer_index_ = -1;
	public float value_ = 0.0f;

	public AnimationParamKey(string name, AnimParamType param_type, AnimParamValueType value_type)
	{
		name_ = name;
		param_type_ = param_type;
		value_type_ = value_type;
	}
}


// Drives the model's Animator through parameter keys.
public class SimpleAnimationController : CustomMonoBehaviour
{
	Animator animator_;
	/// <summary>
	/// Keys are stored by "type/name", so a parameter and a layer with the same name get separate
	/// keys.
	/// </summary>
	Dictionary<string, AnimationParamKey> keys_ = new Dictionary<string, AnimationParamKey>();
	string current_state_ = string.Empty;

	//---------------------------------------------------------------------
	public void SetAnimator(Animator animator)
	{
		animator_ = animator;
	}

	//---------------------------------------------------------------------
	// The key of that parameter (or layer); made when missing and create is set.
	public AnimationParamKey getAnimationParamKey(string name, AnimParamType param_type, AnimParamValueType value_type, bool create)
	{
		// For example, LayerBlend with "Lean" gives the id "LayerBlend/Lean". When the key is
		// missing and create is false, TryGetValue leaves key null and null is returned. A key
		// keeps the value type it was first made with, even if a later call passes a different
		// one.
		string id = param_type + "/" + name;
		AnimationParamKey key;
		if (!keys_.TryGetValue(id, out key) && create)
		{
			key = new AnimationParamKey(name, param_type, value_type);
			keys_.Add(id, key);
		}
		return key;
	}

	//---------------------------------------------------------------------
	public void setValue(AnimationParamKey key, float value)
	{
		key.value_ = value;
		applyValue(key);
	}

	public float getValue(AnimationParamKey key)
	{
		// A null key reads as 0.
		return key != null ? key.value_ : 0.0f;
	}

	//---------------------------------------------------------------------
	// The state last played from the start (setResetAnimState).
	public string getCurrentClipName()
	{
		return current_state_;
	}

	public void setResetAnimState(string state_name)
	{
		current_state_ = state_name;
		if (animator_)
		{
			animator_.Play(state_name);
		}
	}

	//---------------------------------------------------------------------
	void applyValue(AnimationParamKey key)
	{
		if (!animator_)
		{
			return;
		}
		if (key.param_type_ == AnimParamType.LayerBlend)
		{
			// The layer index is looked up on the first push and cached. GetLayerIndex gives -1
			// for an unknown layer, so the lookup is tried again on the next set and no weight is
			// applied meanwhile.
			if (key.layer_index_ < 0)
			{
				key.layer_index_ = animator_.GetLayerIndex(key.name_);
			}
			if (key.layer_index_ >= 0)
			{
				animator_.SetLayerWeight(key.layer_index_, key.value_);
			}
			return;
		}
		switch (key.value_type_)
		{
			case AnimParamValueType.BOOL_param:
				// Any nonzero value counts as true.
				animator_.SetBool(key.name_, key.value_ != 0.0f);
				break;
			case AnimParamValueType.INT_value:
				// The value is rounded to the nearest integer, so 1.6 becomes 2.
				animator_.SetInteger(key.name_, Mathf.RoundToInt(key.value_));
				break;
			// Float parameters and any other value type are sent as a float.
			default:
				animator_.SetFloat(key.name_, key.value_);
				break;
		}
	}
}
