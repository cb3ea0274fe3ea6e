/*
 * Tracks scene loading, counts loaded assets for inspection, and rewrites loaded materials for the
 * current platform. LoadScene runs registered pre-load delegates, loads a level, runs post-load
 * delegates and arms a one-second timer that Update uses to clear the static loading_ flag.
 * ProcessPlatformMaterialSwaps takes swap lists from RuntimeQualityManager.instance_, copies
 * replacement materials over loaded ones of the same name, and swaps shaders by pair. Start
 * registers that pass as a post-load delegate, so later loads reapply the swaps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : MonoBehaviour
{	
	/// <summary>
	/// Set in Awake; a second instance logs an error and still takes over.
	/// </summary>
	public static SceneManager instance_ = null;
	
	void Awake()
	{
        if (instance_ != null) Debug.LogError( " SceneManager already exsists! " );
        instance_ = this;
    }
	// asset counter stuff
	public bool update_scene_info_;
	/// <summary>
	/// True from the start of LoadScene until about one second after it finishes, as counted down
	/// in Update.
	/// </summary>
	public static bool loading_ = false;
	
	// editor display
	public int num_Object_ = 0;
	public int num_GameObject_ = 0;
	public int num_Component_ = 0;
	public int num_Texture_ = 0;
	public int num_Mesh_ = 0;
	public int num_Material_ = 0;
	public int num_AudioClip_ = 0;
	public int num_AudioSource_ = 0;
	public int num_Rigidbody_ = 0;
	public int num_Collider_ = 0;
	public int num_HingeJoint_ = 0;
	public int num_PtclSystem_ = 0;
	public int num_Trail_ = 0;
	public int num_Light_ = 0;
	
	/// <summary>
	/// Multicast delegates invoked around each LoadScene call. They are null when nothing is
	/// registered, which LoadScene checks for.
	/// </summary>
	public static SceneLoadProcess load_scene_preprocess_ = null;
	public static SceneLoadProcess load_scene_postprocess_ = null;
	
	public static void addload_scene_preprocess_Delegate( SceneLoadProcess load_scene_preprocess ) { load_scene_preprocess_ += load_scene_preprocess; }
	public static void removeload_scene_preprocess_Delegate( SceneLoadProcess load_scene_preprocess ) { load_scene_preprocess_ -= load_scene_preprocess; }
	
	public static void addload_scene_postprocess_Delegate( SceneLoadProcess load_scene_postprocess ) { load_scene_postprocess_ += load_scene_postprocess; }
	public static void removeload_scene_postprocess_Delegate( SceneLoadProcess load_scene_postprocess ) { load_scene_postprocess_ -= load_scene_postprocess; }
	
	/// <summary>
	/// Registering here makes each scene load reapply the platform swaps. Registering it a second
	/// time would run the pass twice per load.
	/// </summary>
	void Start()
	{
		addload_scene_postprocess_Delegate( ProcessPlatformMaterialSwaps );
	}

	void Update()
	{
		// Counts down the timer armed at the end of LoadScene; loading_ clears once it reaches
		// zero.
		if (set_loading_finished_ > 0f)
		{
			set_loading_finished_ -= Time.deltaTime;
			if (set_loading_finished_ <= 0f)
			{
				SceneManager.loading_ = false;
				set_loading_finished_ = 0f;
			}
		}
		
		// update asset count 
		if ( update_scene_info_ )
		{
			// Each call scans every loaded object, so counting happens once per request and the
			// flag is cleared afterwards.
			num_Object_ = Resources.FindObjectsOfTypeAll( typeof( Object )).Length;
			num_GameObject_ = Resources.FindObjectsOfTypeAll( typeof( GameObject )).Length;
			num_Component_ = Resources.FindObjectsOfTypeAll( typeof( Component )).Length;
			num_Texture_ = Resources.FindObjectsOfTypeAll( typeof( Texture )).Length;
			num_Material_ = Resources.FindObjectsOfTypeAll( typeof( Material )).Length;
			num_Mesh_ = Resources.FindObjectsOfTypeAll( typeof( Mesh )).Length;
			num_AudioClip_ = Resources.FindObjectsOfTypeAll( typeof( AudioClip )).Length;
			num_AudioSource_ = Resources.FindObjectsOfTypeAll( typeof( AudioSource )).Length;
			num_Rigidbody_ = Resources.FindObjectsOfTypeAll( typeof( Rigidbody )).Length;
			num_Collider_ = Resources.FindObjectsOfTypeAll( typeof( Collider )).Length;
			num_HingeJoint_ = Resources.FindObjectsOfTypeAll( typeof( HingeJoint )).Length;
			num_PtclSystem_ = Resources.FindObjectsOfTypeAll( typeof( ParticleSystem )).Length;
			num_Trail_ = Resources.FindObjectsOfTypeAll( typeof( TrailRenderer )).Length;
			num_Light_ = Resources.FindObjectsOfTypeAll( typeof( Light )).Length;
			
			update_scene_info_ = false;
		}
	}
	
	public static bool currently_processing_unload_ = false;
	
	public void beginUnloadUnusedAssets()
	{
		// The static flag keeps a second unload from starting while one is still pending.
		if ( currently_processing_unload_ ) return;
		
		StartCoroutine(unloadUnusedAssets());
	}

	/// <summary>
	/// Waits for the unload to finish, then forces a garbage collection and clears the flag.
	/// Because it is static, it must be started through an instance's StartCoroutine.
	/// </summary>
	public static IEnumerator unloadUnusedAssets()
	{
		currently_processing_unload_ = true;
		
		AsyncOperation un_loading = Resources.UnloadUnusedAssets();
		while (!un_loading.isDone) yield return 0;
		System.GC.Collect();
		
		currently_processing_unload_ = false;
	}
	
	/// <summary>
	/// The caller must run this with StartCoroutine. The async path loads additively and yields
	/// until done. The sync path replaces the scene and yields one frame before the post-load
	/// delegates run.
	/// </summary>
	public static IEnumerator LoadScene( int level, bool Async )
	{
		SceneManager.loading_ = true;
		
		if (load_scene_preprocess_ != null)
			load_scene_preprocess_();
		
		if (Async)
		{
			AsyncOperation loading = Application.LoadLevelAdditiveAsync(level);
			while (!loading.isDone) yield return 0;
		}
		else
		{
			Application.LoadLevel(level);
			yield return 0;
		}
		
		if (load_scene_postprocess_ != null)
			load_scene_postprocess_();
		
		Resources.UnloadUnusedAssets();
		
		// Keeps loading_ true for one more second of Update time.
		set_loading_finished_ = 1f;
	}
	
	/// <summary>
	/// Material swaps run before shader swaps over the same snapshot of loaded materials. As a
	/// result, a shader pair also applies to a shader that a material swap has just copied in.
	/// </summary>
	public void ProcessPlatformMaterialSwaps()
	{
		StaticDbg.__LOG("process material swaps");
		
		string path_root = string.Empty;
		
		MaterialSwapList mswap_list = RuntimeQualityManager.instance_.getPlatformMaterialSwaps( out path_root );
		
		ShaderSwapList shader_swaps = RuntimeQualityManager.instance_.getPlatformShaderSwaps();
		
		if (!mswap_list && !shader_swaps)
			return;

		Object[] active_materials_array = Resources.FindObjectsOfTypeAll( typeof( Material ));

		if (mswap_list)
		{
			StaticDbg.__LOG("process material swaps"+ mswap_list.material_swap_list_.Length + " in "+active_materials_array.Length);
			
			for (int i = 0; i < mswap_list.material_swap_list_.Length; ++i)
			{
				// Source names are resource paths under the platform root; for example, root
				// Mobile and source Water give Mobile/Water.
				string replace_material = path_root + "/" + mswap_list.material_swap_list_[i].src_material_;
				
				replaceAll( ref mswap_list.material_swap_list_[i].dst_material_, ref replace_material, ref active_materials_array );
			}
		}
		
		if (shader_swaps)
		{
			StaticDbg.__LOG("process shader swaps"+ shader_swaps.shader_swaps_ + " in "+active_materials_array.Length);
			
			for (int a = 0; a < active_materials_array.Length; ++a)
			{
				Material active_material = active_materials_array[a] as Material;

				replaceShader(active_material, ref shader_swaps);
			}
		}
	}

	/// <summary>
	/// The first pair whose from_ matches wins. A matching pair with a null to_ still ends the
	/// search and leaves the shader as it is.
	/// </summary>
	private void replaceShader(Material mat, ref ShaderSwapList shader_swaps)
	{
		for (int s = 0; s < shader_swaps.shader_swaps_.Length; ++s )
		{
			if (mat.shader == shader_swaps.shader_swaps_[s].from_)
			{
				if (shader_swaps.shader_swaps_[s].to_ != null)
				{
					mat.shader = shader_swaps.shader_swaps_[s].to_;
					StaticDbg.__LOG ( mat.name + " changed from " + shader_swaps.shader_swaps_[s].from_.name + " to " + shader_swaps.shader_swaps_[s].to_.name );
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Copies the source onto every loaded material named dst_name. The source is loaded once, on
	/// the first match. If it cannot be loaded, the method returns before any material is changed.
	/// After the loop the loaded source asset is unloaded, while the copied shader and properties
	/// stay on the destinations.
	/// </summary>
	private void replaceAll( ref string dst_name, ref string src_name, ref Object[] active_materials )
	{
		StaticDbg.__LOG(" replacing "+dst_name+" with "+src_name);
		
		Material src_material = null;
		for(int m = 0; m < active_materials.Length; ++m)
		{
			if (dst_name == active_materials[m].name)
			{
				StaticDbg.__LOG( " found "+dst_name);
				if (src_material == null) src_material = Resources.Load(src_name, typeof(Material)) as Material;
				if (src_material == null)
				{
					StaticDbg.__LOG( " could not load "+src_name+" for "+dst_name );
					return;
				}
				
				Material the_dst_material = active_materials[m] as Material;
				
				SwapMaterialProperty( the_dst_material, src_material, false );
			}
		}
		if (src_material != null)
			Resources.UnloadAsset(src_material);
	}
	
	/// <summary>
	/// Takes keywords, shader and property values from copy_src. The source is unloaded only when
	/// asked; replaceAll passes false and unloads it after all of its copies.
	/// </summary>
	public void SwapMaterialProperty( Material copy_dst, Material copy_src, bool unload_src_resource )
	{
		copy_dst.shaderKeywords = copy_src.shaderKeywords;
		copy_dst.shader = copy_src.shader;
		copy_dst.CopyPropertiesFromMaterial( copy_src );
		if(unload_src_resource)
			Resources.UnloadAsset( copy_src );
	}
	
	/// <summary>
	/// A failed load logs an error and leaves copy_dst unchanged; otherwise the loaded source is
	/// unloaded after copying.
	/// </summary>
	public void SwapMaterialPropertyFromResource( Material copy_dst, string src_resource )
	{
		Material src_material = Resources.Load( src_resource, typeof(Material)) as Material;
		if (src_material == null) { Debug.LogError( " unable to load resource "+src_resource+" and swap into "+copy_dst.name ); return; }
		
		SwapMaterialProperty(copy_dst, src_material, true);
	}

    /// <summary>
    /// Seconds left before loading_ clears; zero means no countdown is running.
    /// </summary>
    private static float set_loading_finished_ = 0f;
}
