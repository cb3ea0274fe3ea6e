/*
 * Once registered with SceneManager in Start, PostProcessLighting runs after scene loads and
 * adjusts each light not seen before. It can force a light type, add an intensity gain, remove
 * shadows, override the colour and cap the number of enabled lights.
 */
using UnityEngine;

public class LightingScenePostProcess : MonoBehaviour
{

	public bool limmet_light_type_ = false;

	public LightType light_type_ = LightType.Directional;

	public float light_gain_ = 0; 

	public int	max_number_of_lights_ = int.MaxValue;

	public bool force_no_shadows_ = false;

	public bool	use_color_override_ = false;

	public Color override_color = Color.white;

	System.Collections.Generic.HashSet<Light> processed_lights_ = new System.Collections.Generic.HashSet<Light>();


	// Use this for initialization
	void Start () {
		SceneManager.addload_scene_postprocess_Delegate (PostProcessLighting);
	}
	
	void OnDestroy () {
		SceneManager.removeload_scene_postprocess_Delegate (PostProcessLighting);
	}


	void PostProcessLighting()
	{
		Object[] lights = Object.FindObjectsOfType(typeof(Light));
	
		for (int n=0; n<lights.Length;n++)
		{
			var light = lights[n] as Light;
			// A light already in the set is skipped, so each change, such as the intensity gain,
			// is applied to a light only once.
			if( !processed_lights_.Add(light) )
			{
				continue;
			}
			
			if( limmet_light_type_ )
			{
				light.type = light_type_;
			}

			if( light_gain_ != 0 )
			{
				light.intensity += light_gain_; 
			}

			if( force_no_shadows_)
			{
				light.shadows = LightShadows.None; 
			}

			if( use_color_override_){
				light.color = override_color;
			}

			// n counts every found light, skipped ones included; with a cap of 2, new lights at
			// index 2 or later are disabled.
			if( n >= max_number_of_lights_ )
			{
				light.enabled = false;
			}

		}	
	}
}
