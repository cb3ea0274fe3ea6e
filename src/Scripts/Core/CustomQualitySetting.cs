/*
 * Holds one set of quality and audio overrides as an asset. Each setting is paired with an enable
 * flag, and setCustomQualitySetting copies only the enabled values into QualitySettings and
 * AudioSettings. Every disabled setting stays at whatever the engine currently uses.
 */
using UnityEngine;

public class CustomQualitySetting : ScriptableObject
{
	public bool enable_antiAliasing;
	public bool enable_anisotropicFiltering;
	public bool enable_blendWeights;
	public bool enable_lodBias;
	public bool enable_masterTextureLimit;
	public bool enable_maximumLODLevel;
	public bool enable_maxQueuedFrames;
	public bool enable_particleRaycastBudget;
	public bool enable_pixelLightCount;
	public bool enable_shadowCascades;
	public bool enable_shadowDistance;
	public bool enable_shadowProjection;
	public bool enable_softVegetation;
	public bool enable_vSyncCount;

	/// <summary>
	/// The audio overrides start disabled; while enable_audio_sample_rate_ is false, the -1 default
	/// in audio_sample_rate_ is never written.
	/// </summary>
	public bool		enable_audio_sample_rate_ = false;

	public int		audio_sample_rate_ = -1;

	public bool		enable_speaker_mode_ = false;

	/// <summary>
	/// These initializers read the engine's settings when the object is created, so a new asset
	/// starts as a copy of the quality settings active at that moment.
	/// </summary>
	public AntiAliasing antiAliasing = (AntiAliasing)QualitySettings.antiAliasing;
	public AnisotropicFiltering anisotropicFiltering = QualitySettings.anisotropicFiltering;
	public BlendWeights blendWeights = QualitySettings.blendWeights;
	public float lodBias = QualitySettings.lodBias;
	public TextureLimit masterTextureLimit = (TextureLimit)QualitySettings.masterTextureLimit;
	public int maximumLODLevel = QualitySettings.maximumLODLevel;
	public int maxQueuedFrames = QualitySettings.maxQueuedFrames;
	public int particleRaycastBudget = QualitySettings.particleRaycastBudget;
	public int pixelLightCount = QualitySettings.pixelLightCount;
	public ShadowCascades shadowCascades = (ShadowCascades)QualitySettings.shadowCascades;
	public float shadowDistance = QualitySettings.shadowDistance;
	public ShadowProjection shadowProjection = QualitySettings.shadowProjection;
	public bool softVegetation = QualitySettings.softVegetation;
	public VsyncCount vSyncCount = (VsyncCount)QualitySettings.vSyncCount;
	public AudioSpeakerMode speaker_mode_ = AudioSpeakerMode.Stereo;

	/// <summary>
	/// Can be called more than once; each call reapplies only the enabled fields, so settings
	/// disabled here keep any value another call set.
	/// </summary>
	public void setCustomQualitySetting()
	{
		
		// Enum-typed fields are cast to int here and for masterTextureLimit, shadowCascades and
		// vSyncCount, so each enum member's numeric value is what the engine receives.
		if( enable_antiAliasing )
		{
			QualitySettings.antiAliasing = (int)antiAliasing;
		}
		if( enable_anisotropicFiltering )
		{
			QualitySettings.anisotropicFiltering = anisotropicFiltering;
		}
		if( enable_blendWeights )
		{
			QualitySettings.blendWeights = blendWeights;
		}
		if( enable_lodBias )
		{
			QualitySettings.lodBias = lodBias;
		}
		if( enable_masterTextureLimit )
		{
			QualitySettings.masterTextureLimit = (int)masterTextureLimit;
		}
		if( enable_maximumLODLevel )
		{
			QualitySettings.maximumLODLevel = maximumLODLevel;
		}
		if( enable_maxQueuedFrames )
		{
			QualitySettings.maxQueuedFrames = maxQueuedFrames;
		}
		if( enable_particleRaycastBudget )
		{
			QualitySettings.particleRaycastBudget = particleRaycastBudget;
		}
		if( enable_pixelLightCount )
		{
			QualitySettings.pixelLightCount = pixelLightCount;
		}
		if( enable_shadowCascades )
		{
			QualitySettings.shadowCascades = (int)shadowCascades;
		}
		if( enable_shadowDistance )
		{
			QualitySettings.shadowDistance = shadowDistance;
		}
		if( enable_shadowProjection )
		{
			QualitySettings.shadowProjection = shadowProjection;
		}
		if( enable_softVegetation )
		{
			QualitySettings.softVegetation = softVegetation;
		}
		if( enable_vSyncCount )
		{
			QualitySettings.vSyncCount = (int)vSyncCount;
		}

		if( enable_audio_sample_rate_ )
		{
			AudioSettings.outputSampleRate = audio_sample_rate_;
		}

		if( enable_speaker_mode_ )
		{
			AudioSettings.speakerMode = speaker_mode_;
		}

	}
}
