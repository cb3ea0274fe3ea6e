/*
 * Tracks which effect state the skier is in and tells registered listeners when it changes. Each
 * frame Update runs the handler for the current state, which reads animation speed and active
 * fixed-value params from the SkiController on the same object and may call setState. setState
 * sends a transition callback for the from/to pair if one exists, then the callback for the new
 * state, and only then stores the new state. Listeners such as the particle and sound controllers
 * add themselves with addInterface.
 */
using UnityEngine;

public class SkiEffects : CustomMonoBehaviour {

	public enum EffectState {
		IDLE,
		RIDING,
		AIR,
		RAIL,
	};

	/// <summary>
	/// Starts IDLE, so the first positive animation speed moves to RIDING.
	/// </summary>
	public EffectState current_effects_state_ = EffectState.IDLE;

	private SkiController ski_controller_;

	public bool show_debug_state_changes_ = false;

	//State Response Idents 

	public SkiAnimationDesc jump_pre_on_ident_ = null;
	public SkiAnimationDesc jump_land_ident_ = null;

	public SkiAnimationDesc rail_pre_on_ident_ = null;
	public SkiAnimationDesc rail_on_ident_ = null;
	public SkiAnimationDesc rail_land_ident_ = null;
	public SkiAnimationDesc rail_off_ident_ = null;


	//States Notification Interface
	private SkiStateNotificationInterface[] registered_interfaces_ = null;
	public void addInterface(SkiStateNotificationInterface interface_) {
		// Grows the listener array that notifyInterface walks on every change.
		ArrayUtil.ArrayAdd<SkiStateNotificationInterface>( ref registered_interfaces_, 
		                                                  interface_,
		                                                  false );
	}

	public enum NotificationItems {
		onIDLE,
		onRIDING,
		onAIR,
		onRAIL,
		onLandOnRail,
		onLandOnGround,
		onRailToAir,
		onGroundToAir,
	};


	// Use this for initialization
	void Awake () {
		ski_controller_ = GetComponent<SkiController>();
	}
	
	// Update is called once per frame
	void Update () {
		// Without a SkiController on the object no state changes happen.
		if( ski_controller_ ) {
			updateEffectsState();
		}
	}



	public void setState(EffectState move_to_state_, bool trigger_state_, bool trigger_transitions_) {

		// Setting the current state again sends nothing.
		if(current_effects_state_ == move_to_state_) return;

		if( trigger_transitions_ ) {
			triggerTransitions( current_effects_state_, move_to_state_ );
		}

		if( trigger_state_ ) {
			triggerStates( move_to_state_ );
		}

		if(show_debug_state_changes_) {
			StaticDbg.__LOG (current_effects_state_.ToString() + " To " + move_to_state_.ToString());
		}

		// Stored last, so during callbacks current_effects_state_ still holds the state being
		// left.
		current_effects_state_ = move_to_state_;

	}

	private void triggerStates(EffectState move_to_state_) {
		switch (move_to_state_) {
			case EffectState.RAIL:
				notifyInterface (NotificationItems.onRAIL);
				break;
			case EffectState.RIDING:
				notifyInterface (NotificationItems.onRIDING);
				break;
			case EffectState.AIR:
				notifyInterface (NotificationItems.onAIR);
				break;
			default:
				// IDLE is the default branch here.
				notifyInterface (NotificationItems.onIDLE);
				break;
		}	
	}

	private void triggerTransitions(EffectState move_from_state_, EffectState move_to_state_) {
		// Only four pairs produce a transition callback: AIR to RAIL, AIR to RIDING, RIDING to AIR
		// and RAIL to AIR; moves to or from IDLE produce none.
		if (move_from_state_ == EffectState.AIR) {
			switch (move_to_state_) {
			case EffectState.RAIL:
				notifyInterface (NotificationItems.onLandOnRail);
				break;
			case EffectState.RIDING:
					notifyInterface(NotificationItems.onLandOnGround);
					break;
			default:
				break;
			}
		} else if (move_from_state_ == EffectState.RIDING) {
			switch (move_to_state_) {
			case EffectState.AIR:
				notifyInterface(NotificationItems.onGroundToAir);
				break;
			default:
				break;
			}
		}
		else if (move_from_state_ == EffectState.RAIL) {
			switch (move_to_state_) {
			case EffectState.AIR:
				notifyInterface(NotificationItems.onRailToAir);
				break;
			default:
				break;
			}
		}


	}	

	public void ResetState() {
		// Sends onRIDING without a transition callback, and does nothing if already RIDING.
		setState(EffectState.RIDING, true, false );
	}

	private void updateEffectsState() {
		switch (current_effects_state_) {
		case EffectState.IDLE:
			updateIDLE();
			break;
		case EffectState.RAIL:
			updateRAIL();
			break;
		case EffectState.RIDING:
			updateRIDING();
			break;
		case EffectState.AIR:
			updateAIR();
			break;
		}
	}

	
	private void updateIDLE() {
		if (ski_controller_.getAnimSpeed() > 0.0f ) {
			setState(EffectState.RIDING, true, true );
		}
	}
	private void updateRIDING() {
		// Stopping takes priority over a pending jump or rail entry.
		if (ski_controller_.getAnimSpeed() <= 0.0f) {
			setState(EffectState.IDLE, true, true );
		}
		else if (ski_controller_.isFixedValueInffect( jump_pre_on_ident_ ) ||
		         ski_controller_.isFixedValueInffect( rail_pre_on_ident_ ) ) {
			setState(EffectState.AIR, true, true );
		}
	}

	private void updateRAIL() {
		// Leaving a rail goes through AIR first; updateAIR then moves to RIDING if
		// rail_land_ident_ is still active next frame.
		if (ski_controller_.isFixedValueInffect( rail_off_ident_ ) ||
		    ski_controller_.isFixedValueInffect( rail_land_ident_ ) ) {
			setState(EffectState.AIR, true, true );
		}
	}
	private void updateAIR() {

		// While a jump or rail entry is still in effect the skier stays in AIR, even if a landing
		// param is also active.
		if (ski_controller_.isFixedValueInffect( jump_pre_on_ident_ ) ||
		    ski_controller_.isFixedValueInffect( rail_pre_on_ident_ ) ) {
			return;
		}


		// rail_on_ident_ is checked before the landing params, so it wins when several are active.
		if (ski_controller_.isFixedValueInffect( rail_on_ident_ ) ) {
			setState(EffectState.RAIL, true, true );
		}
		else if (ski_controller_.isFixedValueInffect( rail_land_ident_ )) {
			setState(EffectState.RIDING, true, true );
		}
		else if (ski_controller_.isFixedValueInffect( jump_land_ident_ )) {
			setState(EffectState.RIDING, true, true );
		}
	}

	private void notifyInterface(NotificationItems item) {
		if( registered_interfaces_ == null ) return;
		for( int i = 0; i < registered_interfaces_.Length; ++i) {
			switch (item) {
			case NotificationItems.onIDLE:
				registered_interfaces_[i].onIDLE( ski_controller_ );
				break;
			case NotificationItems.onRIDING:
				registered_interfaces_[i].onRIDING( ski_controller_ );
				break;
			case NotificationItems.onAIR:
				registered_interfaces_[i].onAIR( ski_controller_ );
				break;
			case NotificationItems.onRAIL:
				registered_interfaces_[i].onRAIL( ski_controller_ );
				break;
			case NotificationItems.onLandOnRail:
				registered_interfaces_[i].onLandOnRail( ski_controller_ );
				break;
			case NotificationItems.onLandOnGround:
				registered_interfaces_[i].onLandOnGround( ski_controller_ );
				break;
			case NotificationItems.onRailToAir:
				registered_interfaces_[i].onRailToAir( ski_controller_ );
				break;
			case NotificationItems.onGroundToAir:
				registered_interfaces_[i].onGroundToAir( ski_controller_ );
				break;
			}
		}
	}



}
