/*
 * Serializable audio containers: MomentumSoundDescription is an asset holding one clip array per
 * momentum sound category, and AudioClipContainer wraps a single clip array.
 */
using UnityEngine;
using System;

[Serializable]
public class AudioClipContainer
{
	public AudioClip[] audio_clips_;
}

[Serializable]
public class MomentumSoundEffects
{
	public AudioClip[] fail_;
	public AudioClip[] level_1_;
	public AudioClip[] level_2_;
	public AudioClip[] level_3_;
	public AudioClip[] perfect_;
	public AudioClip[] reward_;
	public AudioClip[] add_trick_base_;
	public AudioClip[] add_trick_;
	public AudioClip[] medal_;
}

public class MomentumSoundDescription : ScriptableObject {

	public MomentumSoundEffects momentum_sound_effects_;
	
}
