/*
 * Describes one animation parameter and pushes values to it through a SimpleAnimationController,
 * looking up its key on first use and caching it. A write can be replaced by a fixed value or by a
 * curve sampled at a progress factor, and is then forwarded to every linked description in turn.
 */
using System;
using UnityEngine;


//Inherits from ScriptableObject to utalize Inspector Editing
//why we use this instead of native struct.

public class SkiAnimationDesc : ScriptableObject {

	public string param_name_ = "Animation Action";

	public AnimParamType param_type_ = AnimParamType.ParamValue;

	public AnimParamValueType value_type_ = AnimParamValueType.FLOAT_param;

	public bool use_fixed_value_ = false;
	public float fixed_value_ = 1.0f;

	public bool use_curved_override_ = false;
	public AnimationCurve override_curve_  = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	public SkiAnimationDesc[] linked_params_;

	/// <summary>
	/// Null until resolved; setThisParamValue and getParamValue retry the lookup while it stays
	/// null.
	/// </summary>
	public AnimationParamKey CachedParamKey;


	public bool setParamKey(SimpleAnimationController controller) {
		CachedParamKey = controller.getAnimationParamKey( 
		                               param_name_, 
		                               param_type_,
		                               value_type_,
		                               true );
		return CachedParamKey != null;
	}


	public void setParamValue(SimpleAnimationController controller, float f_value, float progress_factor_ ) {
		if (use_curved_override_) {
			// The curve result, not the caller's value, is what linked params receive.
			f_value = override_curve_.Evaluate( progress_factor_ );
		}
		setThisParamValue(controller, f_value);
		if( linked_params_ != null && linked_params_.Length > 0 ) {
			for(int i = 0; i < linked_params_.Length; ++i ) {
				linked_params_[i].setParamValue( controller, f_value, progress_factor_ );
			}
		}
	}

	private void setThisParamValue(SimpleAnimationController controller, float f_value ) {
		if( CachedParamKey == null ) {
			setParamKey( controller );
		}

		if( CachedParamKey != null ) {
			// A fixed value wins over both the passed value and the curve.
			if( use_fixed_value_ ) {
				controller.setValue( CachedParamKey, fixed_value_ );
			} else { 
				controller.setValue( CachedParamKey, f_value );
			}
		}
	}

	/// <summary>
	/// Skips curve overrides entirely, here and in every linked param.
	/// </summary>
	public void setParamValue(SimpleAnimationController controller, float f_value) {
		setThisParamValue(controller, f_value);
		if( linked_params_ != null && linked_params_.Length > 0 ) {
			for(int i = 0; i < linked_params_.Length; ++i ) {
				linked_params_[i].setParamValue( controller, f_value );
			}
		}
	}

	public float getParamValue( SimpleAnimationController controller ) {

		if( CachedParamKey == null ) {
			setParamKey( controller );
		}
		if( CachedParamKey != null ) {
			return controller.getValue( CachedParamKey );
		}
		// Falls back to 0 when no key could be resolved.
		return 0.0f;
	}


}
