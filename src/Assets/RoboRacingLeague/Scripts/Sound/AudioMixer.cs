using UnityEngine;

// The mixing values of the game's sounds.
public class AudioMixer : ComponentSingleton<AudioMixer>
{
	public float ski_main_vol_ = 1.0f;
	public float race_start_vol_ = 1.0f;
	public float default_button_ = 1.0f;

	public float add_trick_base_pitch_ = 1.44f;
	public float add_trick_base_pitch_increase_ = 0.06f;
	public float add_trick_base_vol_ = 1.0f;
	public float add_trick_vol_ = 1.0f;

	public float reward_vol_ = 1.0f;
	public float medal_vol_ = 1.0f;
	public float camera_vol_ = 1.0f;

	public float momentum_cool_vol_ = 1.0f;
	public float momentum_yours_vol_ = 1.0f;
	public float percent_vol_ = 1.0f;

	// how far the music is lowered (0 = not at all, 1 = silent) per momentum level
	public float music_ducking_per_hot_ = 0.0f;
	public float music_ducking_per_fail_ = 0.0f;
	public float music_ducking_per_cool_ = 0.2f;
	/// <summary>
	/// JukeboxPlayer clamps these to 0..1. At music volume 1, a value of 0.4 leaves the music at
	/// 0.6.
	/// </summary>
	public float music_ducking_per_yours_ = 0.4f;
}
