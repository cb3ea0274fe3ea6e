/*
 * Switches particle emission on and off as the skier's effect state changes. Awake clones each
 * group's template once per attach point, parents the clones there with emission off, and
 * registers with the SkiEffects on the same object, whose state callbacks then toggle the riding,
 * rail and air groups.
 */
using System;
using UnityEngine;

[Serializable]
public class AttachedParticle{

	public ParticleSystem system_;
	public Transform[] attached_transforms_;
	/// <summary>
	/// Filled by createAttachedInstances, one clone per entry of attached_transforms_ at the same
	/// index.
	/// </summary>
	public ParticleSystem[] created_instances_;

	public int numInstances{
		get{
			// Zero when nothing was created, so the on/off loops do nothing.
			return created_instances_ == null ? 0 : created_instances_.Length;
		}
	}
	public int numTransforms{
		get{
			return attached_transforms_ == null ? 0 : attached_transforms_.Length;
		}
	}
}

public class ParticleController : SkiStateNotificationInterface {

	public AttachedParticle riding_ = null;
	public AttachedParticle rail_ = null;
	public AttachedParticle air_ = null;


	void Awake(){
		// Clones are built before registering, so callbacks always find them ready.
		createAllInstances ();
		SkiEffects effects = GetComponent<SkiEffects>();
		effects.addInterface(this);
	}


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void onIDLE(SkiController controller) {
		SetParticlesOff( riding_ );
		SetParticlesOff( rail_ );
		SetParticlesOff( air_ );
	}
	public override void onRIDING(SkiController controller) {
		// Rail particles are left as they are here, as are riding particles in onRAIL.
		SetParticlesOff( air_ );
		SetParticlesOn( riding_ );
	}
	public override void onAIR(SkiController controller) {
		SetParticlesOff( riding_ );
		SetParticlesOff( rail_ );
		SetParticlesOn( air_ );
	}
	public override void onRAIL(SkiController controller) {
		SetParticlesOff( air_ );
		SetParticlesOn( rail_ );
	}
	public override void onLandOnRail(SkiController controller) {

	}
	public override void onLandOnGround(SkiController controller) {

	}
	public override void onRailToAir(SkiController controller) {

	}
	public override void onGroundToAir(SkiController controller) {

	}



	private void createAllInstances() {
		createAttachedInstances (rail_);
		createAttachedInstances (air_); 
		createAttachedInstances (riding_);
	}

	private void createAttachedInstances( AttachedParticle attached_systems ) {

		// Without a template or any attach point the group gets no clones and stays silent.
		if (attached_systems.system_ == null || attached_systems.numTransforms <= 0)
				return;


		attached_systems.created_instances_ = new ParticleSystem[attached_systems.numTransforms];
		for (int i = 0; i < attached_systems.numTransforms; ++i) {
			// Spawned at the attach point with the template's rotation, then parented and snapped
			// to the local origin so it follows that point.
			attached_systems.created_instances_[i] = 
				CustomMonoBehaviour.GetComponent<ParticleSystem>(
					UnityEngine.Object.Instantiate(
						attached_systems.system_.gameObject,
						attached_systems.attached_transforms_[i].transform.position,
						attached_systems.system_.transform.rotation) as GameObject,
					true);
			attached_systems.created_instances_[i].transform.parent = attached_systems.attached_transforms_[i];
			attached_systems.created_instances_[i].transform.localPosition = Vector3.zero;
		}
		// New clones start with emission off until a state callback turns them on.
		SetParticlesOff( attached_systems );
	}
  
	private void SetParticlesOn( AttachedParticle attached_systems ) {
		if (attached_systems == null)
			return;

		for (int i = 0; i < attached_systems.numInstances; ++i) {
			SetParticlesOn( attached_systems.created_instances_[i] );
		}
	}
	private void SetParticlesOff( AttachedParticle attached_systems ) {
		if (attached_systems == null)
			return;

		for (int i = 0; i < attached_systems.numInstances; ++i) {
			SetParticlesOff( attached_systems.created_instances_[i] );
		}
	}

	private void SetParticlesOn(ParticleSystem p_system){
		if (p_system == null) return;
		p_system.enableEmission = true;
	}
	private void SetParticlesOff(ParticleSystem p_system){
		if (p_system == null) return;
		p_system.enableEmission = false;
	}


}
