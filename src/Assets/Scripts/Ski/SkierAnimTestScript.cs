/*
 * Pushes the public fields into an Animator on the same object every frame, so animation states
 * can be driven by editing values in the inspector. Start writes zero to each parameter and Update
 * then overwrites them with the fields. The 15 set in Awake therefore reaches the Animator on the
 * first Update.
 */
using UnityEngine;

public class SkierAnimTestScript : MonoBehaviour {
	protected Animator	animator;
	public float currentSpeed;
	public float currentDirection;
	public float braking;
	public float balance_factor;
	public int jump;
	public int railslide;
	public int trickId;
	public int failed;
	public int prewind;
	public int switch_param;
	public int trick_direction;
	public int spin_grab;

	void Awake () {
		currentSpeed=15.0f;
		currentDirection=0.0f;
		braking = 0.0f;
	}

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		// Each string name must match a parameter in the Animator's controller; otherwise Unity
		// logs a warning and the value is dropped.
		animator.SetFloat("Speed",0);
		animator.SetFloat("Direction",0);
		animator.SetFloat("Braking",0);
		animator.SetFloat("Balance_Factor",0);
		animator.SetInteger("Switch",0);
		animator.SetInteger("Railslide",0);
		animator.SetInteger("Trick_ID", 0);
		animator.SetInteger("Failed", 0);
		animator.SetInteger("Jump", 0);
		animator.SetInteger("Prewind", 0);
		animator.SetInteger("TrickDirection", 0);
		animator.SetInteger("GrabSpin_Mute", 0);
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing is sent when the object has no Animator.
		if(animator) {
			animator.SetFloat("Speed", currentSpeed);
			animator.SetFloat("Direction", currentDirection);
			animator.SetFloat("Braking", braking);
			animator.SetFloat("Balance_Factor", balance_factor);
			animator.SetInteger("Switch",switch_param);
			animator.SetInteger("Railslide",railslide);
			animator.SetInteger("Trick_ID", trickId);
			animator.SetInteger("Failed", failed);
			animator.SetInteger("Jump", jump);
			animator.SetInteger("Prewind", prewind);
			animator.SetInteger("TrickDirection", trick_direction);
			animator.SetInteger("GrabSpin_Mute", spin_grab);
		}
	}
}
