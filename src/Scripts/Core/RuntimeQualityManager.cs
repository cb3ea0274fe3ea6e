/*
 * Picks a platform configuration for the running device, then keeps the engine quality level in
 * line with the measured frame rate. Start records device facts as strings, matches them against
 * PlatformConfig assets, estimates a starting quality level from pixel fill rate and screen size,
 * and asks the sibling SceneManager to apply the platform's material and shader swaps. Update
 * counts frames, turns them into a frame rate at a fixed interval, and moves a signed counter that
 * steps quality down or up one level at a time. Every quality change goes through SetQualityLevel,
 * which enforces a minimum gap between changes and resets that counter.
 */
using UnityEngine;

/// <summary>
/// Start fetches this sibling component and runs its material swap pass, so the attribute keeps one
/// on the same GameObject.
/// </summary>
[RequireComponent(typeof(SceneManager))]
public class RuntimeQualityManager : MonoBehaviour
{	
	/// <summary>
	/// Chosen in findPlatformConfiguration. Every later step reads it, which is why Start disables
	/// the component when none is found.
	/// </summary>
	public PlatformConfig current_platform_config_;
	/// <summary>
	/// Device facts indexed by SystemConfigrationParams values. It is filled before platform
	/// matching, and platformMatch receives it by ref.
	/// </summary>
	public string[] current_configuration_settings_;
	
	/// <summary>
	/// Frames counted since the last frame rate sample; it is reset at each sample.
	/// </summary>
	float frame_counter_ = 0;
	/// <summary>
	/// Real time at which Update next turns the frame count into a frame rate.
	/// </summary>
	public float next_framerate_update_time_ = 0f;
	/// <summary>
	/// Signed pressure toward a quality change. It grows while the frame rate is under target minus
	/// the allowed delta and shrinks otherwise. It returns to zero after any SetQualityLevel call
	/// that passes the timing guard.
	/// </summary>
	public float time_below_allowed_frame_delta_ = 0f;
	
	/// <summary>
	/// Frames per second from the last sample, truncated to an int.
	/// </summary>
	public int   current_frame_rate_ = 30;
	/// <summary>
	/// Start replaces this with the engine's actual level, and Update steps from it.
	/// </summary>
	public int   current_quality_level_ = 30;
	/// <summary>
	/// Samples per second, so the interval between samples is its reciprocal. A value of zero
	/// pushes the next sample time to infinity, so no sample would ever be taken.
	/// </summary>
	public float frame_rate_update_rate_ = 1.0f;
	/// <summary>
	/// Starts at float.MaxValue so that the first SetQualityLevel call, made from Start, passes the
	/// minimum gap check.
	/// </summary>
	public float time_since_last_quality_change_ = float.MaxValue;
	
	// desired minimum pixel fill rate to achieve desired framerate
	// (assuming machines with default values below this viable end up with a lower framerate than desired)
	public AnimationCurve shader_level_fillrate_ = CurveUtills.ConstLinAnimationCurve( new Keyframe[] { 
																		new Keyframe(0.0f, 1000f),
																		new Keyframe(10.0f, 1300f),
																		new Keyframe(20.0f, 2000f),
																		new Keyframe(30.0f, 3000f)
																			});
	
	// fill rate is extremely hard to estimate accurately, because it depends on that old beast : overdraw
	// number of cpus on windows machines partialy represents dedicated graphics cards
	public AnimationCurve cpu_count_fillrate_multi_ = CurveUtills.ConstLinAnimationCurve( new Keyframe[] { 
																		new Keyframe(0.0f, 1f),
																		new Keyframe(3.0f, 2f),
																		new Keyframe(6.0f, 3f)
																			});

	// memory limit on a windows machine could also be representative of a dedicated graphics card
	public AnimationCurve vrma_fillrate_multi_ = CurveUtills.ConstLinAnimationCurve( new Keyframe[] { 
																		new Keyframe(0.0f, 0.5f),
																		new Keyframe(128.0f, 0.5f),
																		new Keyframe(512.0f, 2.0f)
																			});

	// number of fragments we can expect to render per frame, in relation to quality setting
	public AnimationCurve quality_level_fillrate_multi_ = CurveUtills.ConstLinAnimationCurve( new Keyframe[] { 
																		new Keyframe(0.0f, 5f),
																		new Keyframe(1.0f, 30f),
																		new Keyframe(2.0f, 80f),
																		new Keyframe(3.0f, 130f),
																		new Keyframe(4.0f, 200f),
																		new Keyframe(5.0f, 320f)
																		} );

    /// <summary>
    /// Set in Start. SceneManager.ProcessPlatformMaterialSwaps reads the platform swap lists
    /// through it. A second instance logs an error but still takes over.
    /// </summary>
    public static RuntimeQualityManager instance_ = null;
    public SceneManager scene_manager_;
	
	/// <summary>
	/// The order of calls matters. Device facts must exist before platform matching, and a config
	/// must exist before the quality estimate, the swap pass and Update use it. Disabling the
	/// component on failure keeps Update from running without a config.
	/// </summary>
	void Start() 
	{
		if (instance_ != null) Debug.LogError( "RuntimeQualityManager already exsists!" );
        instance_ = this;
        scene_manager_ = GetComponent<SceneManager>();
		
		setupSystemConfigurationParams();
		
		if (!findPlatformConfiguration())
		{
			// could not find valid platform pls create one and assign to compatability directory
			Debug.LogError( "cannot find platform!" );
			enabled = false;
			return;
		}
		
		StaticDbg.__LOG( "Current Platform Configuration("+current_platform_config_.name+")" );
		
		calculateInitialQualitySettings();
		current_quality_level_ = QualitySettings.GetQualityLevel(); // because we might exceed the build quality settings

        if (scene_manager_)
        {
            // Applies swaps to materials that are already loaded; SceneManager also registers this
            // pass to run after each scene load.
            scene_manager_.ProcessPlatformMaterialSwaps();
        }
		
		// Scheduled relative to now, so the time spent in Start is not counted in the first
		// sample.
		next_framerate_update_time_ = Time.realtimeSinceStartup + 1.0f / frame_rate_update_rate_;
	}
	
	void Update() 
	{
		++frame_counter_;
		time_since_last_quality_change_ += Time.deltaTime;

        if (Time.realtimeSinceStartup > next_framerate_update_time_ )
        {
            // Divides the frame count by the sample interval. Example: at 2 samples per second, 15
            // frames in half a second gives 15 * 2 = 30. If the check runs late, the extra frames
            // are counted too.
            current_frame_rate_ = (int)(frame_counter_ * frame_rate_update_rate_);
            frame_counter_ = 0;

			// skip quality level adjustment if turned off
			if (current_platform_config_.enable_dynamic_quality_)
			{
				// The amount added or removed is the time elapsed past the scheduled sample, times
				// 100, times a weight. Example with target 30 and delta 10: at 10 fps the ratio
				// (30-10)/10 = 2 is capped at 1 and the counter grows at full weight. At 20 fps
				// the else branch runs with ratio 1, so the weight is 1-1 = 0 and the counter
				// holds. At 30 fps or above the ratio clamps to 0 and the counter shrinks at full
				// weight.
				if (current_frame_rate_ < (current_platform_config_.target_frame_rate_ - current_platform_config_.quality_frame_delta_ ))
				{
					//scale amount of time we should be decrementing time below allowed_frame_delta_limit . so we dont have to wait the full time to reduce quality if we are below bounds. 
					time_below_allowed_frame_delta_ += (Time.realtimeSinceStartup - next_framerate_update_time_) * Mathf.Min(1.0f,(float)((current_platform_config_.target_frame_rate_ - current_frame_rate_) / current_platform_config_.quality_frame_delta_) ) * 100.0f;
				}
				else
				{
					// reduce the time below counter if current frame rate is above target - delta					
					time_below_allowed_frame_delta_ -= (Time.realtimeSinceStartup - next_framerate_update_time_) * (1.0f - Mathf.Clamp01((float)((current_platform_config_.target_frame_rate_ - current_frame_rate_) / current_platform_config_.quality_frame_delta_))) * 100.0f;
				}
				
				// time to reduce quality level !! 
				if (time_below_allowed_frame_delta_ > current_platform_config_.allowed_frame_delta_time_ )
				{
	        		// A step below level 0 is rejected by the range check in SetQualityLevel, but
	        		// the counter still resets.
	        		SetQualityLevel( current_quality_level_ - 1, false );
				}
	
				// The mirror threshold. A counter below minus the allowed time means the frame
				// rate has stayed good, and the range check stops the level from going past
				// max_quality_setting_.
				if (current_platform_config_.upquality_allowed_ &&
					time_below_allowed_frame_delta_ < -current_platform_config_.allowed_frame_delta_time_ )
				{
					// testing quality up 
	        		SetQualityLevel( current_quality_level_ + 1, false );
				}
			}
	
			// shedule next update
            next_framerate_update_time_ = Time.realtimeSinceStartup + 1.0f / frame_rate_update_rate_;
        }

	}
	
	/// <summary>
	/// Fills one string per SystemConfigrationParams value, then logs each as name(value). The
	/// array length comes from NUM_PARAMS_, so any value below it that is not assigned here stays
	/// null.
	/// </summary>
	void setupSystemConfigurationParams()
	{
		current_configuration_settings_ = new string[(int)SystemConfigrationParams.NUM_PARAMS_];
		
		current_configuration_settings_[(int)SystemConfigrationParams.operatingSystem] = SystemInfo.operatingSystem;
		current_configuration_settings_[(int)SystemConfigrationParams.platform] = Application.platform.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.processorType] = SystemInfo.processorType;
		current_configuration_settings_[(int)SystemConfigrationParams.processorCount] = Mathf.Abs(SystemInfo.processorCount).ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.systemMemorySize] = Mathf.Abs(SystemInfo.systemMemorySize).ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsMemorySize] = SystemInfo.graphicsMemorySize.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsDeviceName] = SystemInfo.graphicsDeviceName;
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsDeviceVendor] = SystemInfo.graphicsDeviceVendor;
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsDeviceID] = SystemInfo.graphicsDeviceID.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsDeviceVendorID] = SystemInfo.graphicsDeviceVendorID.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsDeviceVersion] = SystemInfo.graphicsDeviceVersion;
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsShaderLevel] = SystemInfo.graphicsShaderLevel.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.graphicsPixelFillrate] = SystemInfo.graphicsPixelFillrate.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsShadows] = SystemInfo.supportsShadows.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsRenderTextures] = SystemInfo.supportsRenderTextures.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsImageEffects] = SystemInfo.supportsImageEffects.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supports3DTextures] = SystemInfo.supports3DTextures.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsComputeShaders] = SystemInfo.supportsComputeShaders.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsInstancing] = SystemInfo.supportsInstancing.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportedRenderTargetCount] = SystemInfo.supportedRenderTargetCount.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.npotSupport] = SystemInfo.npotSupport.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.deviceUniqueIdentifier] = SystemInfo.deviceUniqueIdentifier;
		current_configuration_settings_[(int)SystemConfigrationParams.deviceName] = SystemInfo.deviceName;
		current_configuration_settings_[(int)SystemConfigrationParams.deviceModel] = SystemInfo.deviceModel;
		current_configuration_settings_[(int)SystemConfigrationParams.supportsAccelerometer] = SystemInfo.supportsAccelerometer.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsGyroscope] = SystemInfo.supportsGyroscope.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsLocationService] = SystemInfo.supportsLocationService.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.supportsVibration] = SystemInfo.supportsVibration.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.deviceType] = SystemInfo.deviceType.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.maxTextureSize] = SystemInfo.maxTextureSize.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.Screen_Width] = Screen.width.ToString();
		current_configuration_settings_[(int)SystemConfigrationParams.Screen_Height] = Screen.height.ToString();

		string ss = "Current Configuration ";
		
		// Casting the index back to the enum gives each entry its name as a label.
		for (int i = 0; i < current_configuration_settings_.Length ; ++i)
		{
			SystemConfigrationParams scp = (SystemConfigrationParams) i;
			ss += " \n " + scp +"(" + current_configuration_settings_[i] + ")";
		}
		
		StaticDbg.__LOG( ss );
	}

	/// <summary>
	/// Picks the highest level whose expected fragment cost the estimated fill rate still exceeds.
	/// When the engine reports no fill rate, the estimate is built from shader level, processor
	/// count and graphics memory. For example, shader level 30, 6 processors and 512 MB give 3000 *
	/// 3 * 2 = 18000.
	/// </summary>
	void calculateInitialQualitySettings()
	{
		// estimate a target fillrate for desired framerate
		float initial_fillrate_estimate = SystemInfo.graphicsPixelFillrate;
		
		if (initial_fillrate_estimate <= 0f) // could not get graphics pixel fill rate estimate from unity
		{
			// guestimate fillrate !
			initial_fillrate_estimate = shader_level_fillrate_.Evaluate((float)SystemInfo.graphicsShaderLevel);
			initial_fillrate_estimate *= cpu_count_fillrate_multi_.Evaluate((float)SystemInfo.processorCount);
			initial_fillrate_estimate *= vrma_fillrate_multi_.Evaluate((float)SystemInfo.graphicsMemorySize);
		}
		
		// Screen pixels plus a fixed 120000, scaled by target frame rate over one million.
		// Example: 1280x720 at 30 gives (921600 + 120000) * 0.00003 = 31.248.
		float virtual_pixel_count = (Screen.width * Screen.height+120000)*(current_platform_config_.target_frame_rate_/1000000.0f);
		int quality_level = 0;				
		
		// With 31.248 and an estimate of 2000: level 1 costs 31.248 * 30 = 937.4 and passes, level
		// 2 costs 31.248 * 80 = 2499.8 and fails, so the loop stops at 1. max_quality_setting_,
		// already clamped to the build's levels, caps the result.
		while(( quality_level < current_platform_config_.max_quality_setting_ )&&
					(initial_fillrate_estimate > virtual_pixel_count * quality_level_fillrate_multi_.Evaluate( (float)(quality_level+1) )
						))
			quality_level++;
				
		
		// Expensive changes are applied only here; the steps taken in Update pass false.
		SetQualityLevel( quality_level, true );
	}
	
	/// <summary>
	/// A call made within min_time_between_quality_changes_ of the last change returns with nothing
	/// touched. Otherwise a level outside 0..max_quality_setting_ is ignored, but both timers are
	/// reset either way.
	/// </summary>
	void SetQualityLevel( int quality_level, bool apply_expensive_changes )
	{
		if (time_since_last_quality_change_ < current_platform_config_.min_time_between_quality_changes_)	
			return; // dont change if its too soon
		
		if (quality_level >= 0 && quality_level <= current_platform_config_.max_quality_setting_)
		{
			QualitySettings.SetQualityLevel( quality_level, apply_expensive_changes );
			
			// The per-level custom settings are optional. A null array, an array too short for the
			// level, or a null entry skips them.
			if (current_platform_config_.custom_quality_ != null &&
				current_platform_config_.custom_quality_.Length > quality_level &&
				current_platform_config_.custom_quality_[quality_level] != null )
			{
				current_platform_config_.custom_quality_[quality_level].setCustomQualitySetting();
			}

			current_quality_level_ = quality_level;
			// The range check keeps the new level within the clamped bound, so it indexes
			// QualitySettings.names safely.
			StaticDbg.__LOG( "quality level set to : " + current_quality_level_ + "  " + QualitySettings.names[ current_quality_level_ ] );
			
		}	
		
		// Resetting makes Update build up pressure from zero before the next step.
		time_below_allowed_frame_delta_ = 0.0f;
		time_since_last_quality_change_ = 0.0f;
	}

	/// <summary>
	/// Loads every PlatformConfig under the CompatibilityResources/Platforms resource folder. A
	/// config with no platform prototypes is the fallback; when several have none, the last one
	/// wins. The first other config whose platformMatch accepts the device facts is chosen over it.
	/// Returns false only when neither exists.
	/// </summary>
	bool findPlatformConfiguration()
	{
		Object[] configs = Resources.LoadAll("CompatibilityResources/Platforms",typeof(PlatformConfig));
		if (configs == null) 
		{
			StaticDbg.__LOG("0 configs return" );
			return false;
		}
		
		StaticDbg.__LOG( configs.Length + " configs" );
		
		// find default platform
		PlatformConfig default_config = null;
		for(int oI = 0; oI < configs.Length; ++oI)
		{
			PlatformConfig pconfig = configs[oI] as PlatformConfig;
			if (pconfig.platform_prototypes_ == null || pconfig.platform_prototypes_.Length <= 0)
			{
				default_config = pconfig;
			}
		}
		
		// first search for a valid platform
		PlatformConfig config = default_config;
		for(int oI = 0; oI < configs.Length; ++oI)
		{
			PlatformConfig pconfig = configs[oI] as PlatformConfig;
			// Skipping the fallback keeps it from being matched ahead of a specific platform.
			if (pconfig != default_config)
			{   
				if (pconfig.platformMatch(ref current_configuration_settings_))
				{
					config = pconfig;
					break;
				}
			}
		}
		
		if (config != null)
		{
			setPlatformConfiguration( config );
		}
		
		return (config != null);
	}
	
	/// <summary>
	/// Applies a chosen config by spawning its optional controller prefab, setting the engine frame
	/// rate cap and clamping the quality bound.
	/// </summary>
	void setPlatformConfiguration( PlatformConfig config )
	{
		if (null == config) return;
		
		current_platform_config_ = config;
		
		// instantiate platform controller if specified
		if (current_platform_config_.custom_platform_controller_ != string.Empty)
		{
			// The controller prefab is loaded by resource path; a prefab that fails to load is
			// skipped without a message.
			GameObject custom_controller_prefab = Resources.Load( current_platform_config_.custom_platform_controller_, typeof(GameObject)) as GameObject;
			if (custom_controller_prefab)
			{
				GameObject custom_controller = Instantiate( custom_controller_prefab ) as GameObject;
				custom_controller.transform.parent = transform; // child this game object
				custom_controller.name = ( current_platform_config_.name + " platform Controller " );
			}
			
		}
		// The engine cap uses the same target_frame_rate_ that the thresholds in Update compare
		// against. The following clamp is written back into the config object; for example, a
		// config maximum of 5 with four build levels becomes 3.
		Application.targetFrameRate = current_platform_config_.target_frame_rate_;
		
		// the build limits the max_quality_setting_ so set it to lower value of configuration and build
		current_platform_config_.max_quality_setting_ = Mathf.Min( current_platform_config_.max_quality_setting_, QualitySettings.names.Length -1 );
	}
	
	/// <summary>
	/// Returns the material swap list and, through swap_root, the resource folder that its source
	/// names are relative to. Both come from the active config, so this works only after Start has
	/// found one.
	/// </summary>
	public MaterialSwapList getPlatformMaterialSwaps( out string swap_root )
	{
		swap_root = current_platform_config_.material_swaplist_root_;
		return current_platform_config_.material_swaps_;
	}

    /// <summary>
    /// SceneManager skips the shader pass when the active config holds no list here.
    /// </summary>
    public ShaderSwapList getPlatformShaderSwaps()
    {
        return current_platform_config_.shader_swaps_;
    }
};
