/*
 * Declares shared enumerations and delegate types: rendering quality options, spline and tangent
 * kinds, achievement identifiers, animation parameter kinds, system-configuration keys, momentum
 * and sound levels, and callback signatures. A namespace groups tween triggers, directions and
 * enable/disable conditions. Nothing here holds state or logic, and members take default ordinals
 * unless a value is set explicitly.
 */
using UnityEngine;


public enum ShadowCascades {
	Disabled,
	two_cascades,
	four_cascades
}


public enum SplineType
{
	Bezier,
	Cubic
}

public enum TangentType
{
	Linear,
	Smooth,
	Free,
	Free_Seperate
}

public delegate void SimpleSplineFollowerDelegate( SimpleSplineFollower follower );

public delegate void SkiControllerDelegate( SkiController controller );
public delegate void SceneLoadProcess();
public delegate void PlatformCallback( bool success );
public enum AllowedLevel
{
	MIN_LEVEL_,
	MID_LEVEL_,
	MAX_LEVEL_
}

public enum AchievementIDs
{
	Medal,
	Global1000,
	National100,
	TopFriends,
	With10Friends,
	All9Execution,
	All9Dificulty,
	AllFeatures,
	JibAVariation,
	JibBVariation,
	MinBAir
};

public enum ComparisonType
{
	MATCH_VALUE,
	LOWER_VALUE,
	BIGGER_EQUAL_VALUE
}

public enum ShaderTest{
	CubeMap,
	NoCubemap,
	NONE
}

public enum AnimParamValueType
{
	FLOAT_param,
	BOOL_param,
	INT_value
}

public enum AnimParamType
{
	ParamValue,
	LayerBlend,
	Max
}

public enum AntiAliasing
{
	/// <summary>
	/// Ordinals run 0 to 3 and are not sample counts: multi_sample_4x is 2, so casting a value does
	/// not give the number of samples.
	/// </summary>
	Disabled,
	multi_sample_2x,
	multi_sample_4x,
	multi_sample_8x
}

public enum SectionedMomentumLevel {
	LOW,
	MED,
	HIGH
}

public enum MomentumSoundLevel
{
	HOT,
	COOL,
	YOURS,
	FAIL,
	RANDOM_EFFECT
}

public enum VsyncCount {
	Disabled,
	Every_VBlank,
	Every_second_VBlank
}

/// <summary>
/// NUM_PARAMS_ follows the 32 real keys, so its value 32 can serve as the key count for arrays
/// indexed by this enum.
/// </summary>
public enum SystemConfigrationParams
{
	operatingSystem,
	platform,
	processorType,
	processorCount,
	systemMemorySize,
	graphicsMemorySize,
	graphicsDeviceName,
	graphicsDeviceVendor,
	graphicsDeviceID,
	graphicsDeviceVendorID,
	graphicsDeviceVersion,
	graphicsShaderLevel,
	graphicsPixelFillrate,
	supportsShadows,
	supportsRenderTextures,
	supportsImageEffects,
	supports3DTextures,
	supportsComputeShaders,
	supportsInstancing,
	supportedRenderTargetCount,
	npotSupport,
	deviceUniqueIdentifier,
	deviceName,
	deviceModel,
	supportsAccelerometer,
	supportsGyroscope,
	supportsLocationService,
	supportsVibration,
	deviceType,
	maxTextureSize,
	Screen_Width,
	Screen_Height,
	NUM_PARAMS_
}

public enum TextureLimit
{
	full,
	half,
	quater,
	eighth
}

public delegate void TimedEventDelegate (TimedEvent timed_event_);
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	public enum Direction
	{
		/// <summary>
		/// Explicit values give Reverse and Forward opposite signs, with Toggle at zero.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	public enum DisableCondition
	{
		/// <summary>
		/// Values line up with Direction: -1 pairs with Reverse and 1 with Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
