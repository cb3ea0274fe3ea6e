/*
 * Plays the music source at music_volume_ × (1 − ducking_). Start applies that volume and starts
 * the clip if it is not already playing. startMusicDucking sets a clamped target and
 * stopMusicDucking sets it back to 0. Each Update then moves ducking_ toward the target by
 * ducking_speed_ per second, so the volume fades instead of jumping. For example, at speed 1 a
 * target of 0.4 is reached from 0 in 0.4 s, and volume 1 then plays at 0.6.
 */
using UnityEngine;

// Plays the music and lowers it while the crowd reacts.
public class JukeboxPlayer : ComponentSingleton<JukeboxPlayer>
{
	public AudioSource music_source_;
	public float music_volume_ = 1.0f;
	// ducking change per second
	public float ducking_speed_ = 1.0f;

	public MomentumSoundLevel current_sound_level_ = MomentumSoundLevel.HOT;

	float ducking_ = 0.0f;
	float ducking_target_ = 0.0f;

	//---------------------------------------------------------------------
	void Start()
	{
		applyVolume();
		if (music_source_ && music_source_.clip != null && !music_source_.isPlaying)
		{
			music_source_.Play();
		}
	}

	//---------------------------------------------------------------------
	void Update()
	{
		// Uses unscaled time, so the fade keeps going when Time.timeScale is 0.
		float step = ducking_speed_ * Time.unscaledDeltaTime;
		if (ducking_ < ducking_target_)
		{
			// Min and Max stop the step at the target so it never overshoots; once there, the else
			// branch keeps it in place.
			ducking_ = Mathf.Min(ducking_ + step, ducking_target_);
		}
		else
		{
			ducking_ = Mathf.Max(ducking_ - step, ducking_target_);
		}
		applyVolume();
	}

	//---------------------------------------------------------------------
	public void setMusicVolume(float volume)
	{
		music_volume_ = volume;
		applyVolume();
	}

	//---------------------------------------------------------------------
	// Lowers the music by ducking (0..1) for the momentum level reached.
	public void startMusicDucking(float ducking, MomentumSoundLevel sound_level)
	{
		ducking_target_ = Mathf.Clamp01(ducking);
		current_sound_level_ = sound_level;
	}

	public void stopMusicDucking()
	{
		ducking_target_ = 0.0f;
	}

	//---------------------------------------------------------------------
	void applyVolume()
	{
		if (music_source_)
		{
			music_source_.volume = music_volume_ * (1.0f - ducking_);
		}
	}
}
