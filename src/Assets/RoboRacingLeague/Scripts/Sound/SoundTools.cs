/*
 * Plays effect clips looked up by name in clips_, giving each OneShotOutput kind its own
 * AudioSource on this object. That source is made on first use and starts at the current sound
 * volume. Because sources are per output, interrupt stops only that output, and the priority and
 * pitch set by a call stay on its source until the next call there. setSoundVolume and
 * pauseSoundEffects reach only outputs already made; later outputs take sound_volume_ when they
 * are created.
 */
using System;
using UnityEngine;

// Plays the one-shot sound effects, each kind on its own output.
public class SoundTools : ComponentSingleton<SoundTools>
{
	public enum OneShotOutput
	{
		DEFAULT,
		MOMENTUM,
		CROWD_POSITIVE,
		CROWD_NEGATIVE,
		PERCENT,
		PERFECT,
		ADD_TRICK_BASE,
		ADD_TRICK
	}

	// the effect clips, found by name
	public AudioClip[] clips_;

	float sound_volume_ = 1.0f;
	AudioSource[] outputs_;

	//---------------------------------------------------------------------
	// Plays the named clip on output, over what already plays there unless interrupt.
	public void playSoundOneShot(string clip_name, int priority, float volume, bool interrupt, float pitch_min, float pitch_max, OneShotOutput output = OneShotOutput.DEFAULT)
	{
		AudioClip clip = findClip(clip_name);
		// An unknown name is logged and nothing plays; no output is made.
		if (clip == null)
		{
			StaticDbg.__LOG("SoundTools: no clip " + clip_name);
			return;
		}
		AudioSource source = getOutput(output);
		if (interrupt)
		{
			source.Stop();
		}
		source.priority = priority;
		// Equal bounds give that exact pitch, e.g. 1.44 and 1.44 give 1.44.
		source.pitch = UnityEngine.Random.Range(pitch_min, pitch_max);
		// The volume scales the source's volume, e.g. 0.5 with sound volume 0.8 is heard at 0.4.
		source.PlayOneShot(clip, volume);
	}

	//---------------------------------------------------------------------
	public void pauseSoundEffects(bool pause)
	{
		if (outputs_ == null)
		{
			return;
		}
		for (int i = 0; i < outputs_.Length; ++i)
		{
			if (outputs_[i] == null)
			{
				continue;
			}
			if (pause)
			{
				outputs_[i].Pause();
			}
			else
			{
				outputs_[i].UnPause();
			}
		}
	}

	//---------------------------------------------------------------------
	public void setSoundVolume(float volume)
	{
		sound_volume_ = volume;
		if (outputs_ == null)
		{
			return;
		}
		for (int i = 0; i < outputs_.Length; ++i)
		{
			if (outputs_[i] != null)
			{
				outputs_[i].volume = sound_volume_;
			}
		}
	}

	public float getSoundVolume()
	{
		return sound_volume_;
	}

	//---------------------------------------------------------------------
	AudioClip findClip(string clip_name)
	{
		if (clips_ == null)
		{
			return null;
		}
		for (int i = 0; i < clips_.Length; ++i)
		{
			// The first clip with the name wins, so a duplicate later in clips_ is never played.
			if (clips_[i] != null && clips_[i].name == clip_name)
			{
				return clips_[i];
			}
		}
		return null;
	}

	//---------------------------------------------------------------------
	// The output's source, made on first use.
	AudioSource getOutput(OneShotOutput output)
	{
		if (outputs_ == null)
		{
			// Sized by the enum's count and indexed by its value, so the values must run
			// 0..count−1 as they do.
			outputs_ = new AudioSource[Enum.GetValues(typeof(OneShotOutput)).Length];
		}
		AudioSource source = outputs_[(int)output];
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			source.volume = sound_volume_;
			outputs_[(int)output] = source;
		}
		return source;
	}
}
