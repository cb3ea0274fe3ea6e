/*
 * Plays skiing sounds from effect-state callbacks and frame-by-frame movement. Callbacks start or
 * stop the rail loop, play landing and rail-end clips picked at random, and set
 * snow_loop_is_playing_, which Update turns into a per-frame fade of the snow loop. Update also
 * plays a brake sound when the object stops while the snow loop is wanted, and mutes all gathered
 * sources while Time.deltaTime is zero or less.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SkiAudioClips {
	public AudioClip[] rail_land_on_;
	public AudioClip[] rail_end_;

	public AudioClip[] snow_land_;	
	public AudioClip[] snow_brake_;
}

public class SkiSoundController : SkiStateNotificationInterface {

	public UnityEngine.AudioSource rail_loop_ = null;
	public UnityEngine.AudioSource rail_land_on_ = null;
	public UnityEngine.AudioSource rail_end_ = null;

	public UnityEngine.AudioSource snow_loop_ = null;
	public UnityEngine.AudioSource snow_land_ = null;
	public UnityEngine.AudioSource snow_brake_ = null;

	private AudioSource[] all_sources_ = null;

	public SkiAudioClips ski_audio_clips_ = new SkiAudioClips();

	public float min_distance_ = 5.0f;

	public bool debug_source_ = false;
	private bool mute_sounds_ = false;

	public float snow_loop_fade_in_ = 0.02f;
	public float snow_loop_fade_out_ = 0.02f;
	public bool snow_loop_is_playing_ = false;

	private bool moving_ = false;

	void Awake(){
		SkiEffects effects = GetComponent<SkiEffects>();
		effects.addInterface(this);
		// Gathers every AudioSource under rail_land_on_'s parent; Start and setAllSourcesMute act
		// on this set.
		all_sources_ = rail_land_on_.transform.parent.GetComponentsInChildren<AudioSource>();
	}


	// Use this for initialization
	void Start () {
		old_pos_ = gameObject.transform.position;
		for (int i = 0; i < all_sources_.Length; ++i) {
			all_sources_[i].minDistance = min_distance_;
			// Priority 0 is the highest in Unity, so these sources are the last to be culled.
			all_sources_[i].priority = 0;
			all_sources_[i].volume = AudioMixer.Instance.ski_main_vol_;
		}


	}

	void onSnowBrake(){
		if(ski_audio_clips_.snow_brake_ != null && ski_audio_clips_.snow_brake_.Length > 0) {
			// Integer Random.Range excludes the upper bound, so any clip can be picked; an empty
			// array keeps the current clip.
			int index = UnityEngine.Random.Range(0, ski_audio_clips_.snow_brake_.Length);
			snow_brake_.clip = ski_audio_clips_.snow_brake_[index];
		}
		playSound(snow_brake_);
	}

	public Vector3 old_pos_ = new Vector3 (0.0f, 0.0f , 0.0f);
	// Update is called once per frame
	void Update () {

		// Exact comparison: any change in position since last frame counts as moving.
		if(gameObject.transform.position == old_pos_){
			//Not moveing if snow loop was playing we are stopping
			if(moving_ == true && snow_loop_is_playing_ == true){
				onSnowBrake(); 
			}

			moving_ = false;
		}
		else{
			moving_ = true;
			//Moving
		}


		old_pos_ = gameObject.transform.position;
		
		if(snow_loop_is_playing_ == true && moving_ == true){
			if(snow_loop_.isPlaying == false){
				snow_loop_.Play();
			}
			// Fades by a fixed step per frame, not per second; at 0.02 a fade from 0 to a main
			// volume of 1 takes 50 frames.
			snow_loop_.volume += snow_loop_fade_in_;
			if(snow_loop_.volume > AudioMixer.Instance.ski_main_vol_){
				snow_loop_.volume = AudioMixer.Instance.ski_main_vol_;
			}
		}
		else{
			if(snow_loop_.isPlaying){
				snow_loop_.volume -= snow_loop_fade_out_;
			}
			// Stops the source once the fade reaches zero.
			if(snow_loop_.volume <= 0.0f){
				snow_loop_.Stop();
			}
		}

		// The flag makes muting and unmuting happen only on the frame time stops or resumes.
		if (mute_sounds_ == false && Time.deltaTime <= 0.0f) {
			mute_sounds_ = true;
			setAllSourcesMute (true);
		} else if (mute_sounds_ == true && Time.deltaTime > 0.0f) {
			setAllSourcesMute (false);
			mute_sounds_ = false;
		}

	}

	public override void onIDLE(SkiController controller) {
		stopSound (rail_loop_);
		snow_loop_is_playing_ = false;
		// Unlike AIR, IDLE cuts the snow loop at once instead of letting Update fade it.
		stopSound (snow_loop_);
	}
	public override void onRIDING(SkiController controller) {
		stopSound (rail_loop_);
		snow_loop_is_playing_ = true;
	}
	public override void onAIR(SkiController controller) {
		stopSound (rail_loop_);
		snow_loop_is_playing_ = false;
	}
	public override void onRAIL(SkiController controller) {
		snow_loop_is_playing_ = false;
		playSound (rail_loop_);
	}
	public override void onLandOnRail(SkiController controller) {
		if(ski_audio_clips_.rail_land_on_ != null && ski_audio_clips_.rail_land_on_.Length > 0) {
			int index = UnityEngine.Random.Range(0, ski_audio_clips_.rail_land_on_.Length);
			rail_land_on_.clip = ski_audio_clips_.rail_land_on_[index];
		}
		playSound (rail_land_on_);
	}

	public override void onLandOnGround(SkiController controller) {

		if(ski_audio_clips_.snow_land_ != null && ski_audio_clips_.snow_land_.Length > 0) {
			int index = UnityEngine.Random.Range(0, ski_audio_clips_.snow_land_.Length);
			snow_land_.clip = ski_audio_clips_.snow_land_[index];
		}
		playSound (snow_land_);
	}
	public override void onRailToAir(SkiController controller) {
		if(ski_audio_clips_.rail_end_ != null && ski_audio_clips_.rail_end_.Length > 0) {
			int index = UnityEngine.Random.Range(0, ski_audio_clips_.rail_end_.Length);
			rail_end_.clip = ski_audio_clips_.rail_end_[index];
		}
		playSound (rail_end_);
	}
	public override void onGroundToAir(SkiController controller) {

	}


	private void playSound(AudioSource source){
		if (debug_source_) { 
			StaticDbg.__LOG ("playing source " + source.name);
		}

		// A source already playing is not restarted, and one without a clip stays silent.
		if (source.isPlaying == false && source.clip != null) {
			source.Play ();
		}
	}

	private void stopSound(AudioSource source){
		if (debug_source_) { 
			StaticDbg.__LOG ("stopping source " + source.name);
		}

		if (source.isPlaying == true) {
			source.Stop ();
		}
	}

	private void setAllSourcesMute(bool value){
		if (all_sources_ == null)
			return;

		for (int i = 0; i < all_sources_.Length; ++i) {
			all_sources_[i].mute = value;
		}
	}


}
