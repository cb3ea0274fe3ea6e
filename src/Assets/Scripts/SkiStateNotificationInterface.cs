using UnityEngine;

///<summary>
/// Inherits from custom mono behaviour in case easy method 
///calls are needed, remains independant and does not add itself
///to effects controller.
///It is up to the user to add its self to the effects controller instance.
///</summary>
public abstract class SkiStateNotificationInterface : CustomMonoBehaviour {

	/// <summary>
	/// Called when SkiEffects enters the matching state.
	/// </summary>
	public abstract void onIDLE(SkiController controller);
	public abstract void onRIDING(SkiController controller);
	public abstract void onAIR(SkiController controller);
	public abstract void onRAIL(SkiController controller);

	/// <summary>
	/// Called before the state callback, and only for AIR to RAIL or RIDING, RIDING to AIR and RAIL
	/// to AIR.
	/// </summary>
	public abstract void onLandOnRail(SkiController controller);
	public abstract void onLandOnGround(SkiController controller);
	public abstract void onRailToAir(SkiController controller);
	public abstract void onGroundToAir(SkiController controller);

}
