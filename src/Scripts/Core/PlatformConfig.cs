/*
 * Describes one device class: its prototypes decide whether the running device matches, and the
 * remaining fields hold the quality, audio and swap settings to use for it. platformMatch requires
 * every prototype to pass, so an empty prototype list matches any device.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlatformPrototype
{
	public 	SystemConfigrationParams 	item_id_;
	public 	ComparisonType				comparison_type_;
	public	string						item_value_ = string.Empty;
}

public class PlatformConfig : ScriptableObject {

	public PlatformPrototype []	platform_prototypes_;

	public bool		upquality_allowed_;

	public bool		enable_dynamic_quality_ = true;

	public int		quality_frame_delta_ = 5;

	public float	allowed_frame_delta_time_ = 10.0f;

	public float	min_time_between_quality_changes_ = 10.0f;

	public int		target_frame_rate_ = 30;

	public int 		max_quality_setting_ = int.MaxValue;
	
	public bool 	disable_audio_= false;	
			

	public String	material_swaplist_root_ = string.Empty;

	public String	custom_platform_controller_ = string.Empty;

	public MaterialSwapList 		material_swaps_;

	public ShaderSwapList			shader_swaps_;

	public CustomQualitySetting[] 	custom_quality_;

	public AllowedLevel				MaxObjectLevel = AllowedLevel.MAX_LEVEL_;

	public bool platformMatch(ref string [] current_configuration_)
	{
	
		for(int n =0;n<platform_prototypes_.Length;++n){
			string val_0 = platform_prototypes_[n].item_value_;
			// current_configuration_ is indexed by the numeric value of item_id_, so its order
			// must follow SystemConfigrationParams.
			string val_1 = current_configuration_[(int)platform_prototypes_[n].item_id_];

			int idx;
			//filter the string to deal with cases where devices return different format
			switch(platform_prototypes_[n].item_id_){
				case (SystemConfigrationParams.deviceModel):
					// Model strings keep only the trailing digits before the first comma. For
					// "iPhone5,2" the comma is at 7, so idx is 6, the substring is "iPhone5" and
					// the value becomes "5". Without a comma idx is -2 and the string stays whole;
					// a device string containing "iPad" becomes "4".
					idx = (val_0.IndexOf(",")-1);
					if(idx >=0 && idx+1 < val_0.Length)
						val_0 = System.Text.RegularExpressions.Regex.Match(val_0.Substring(0,idx+1), @"\d+$").Value;
					
					if(val_1.Contains("iPad")){
						val_1 = "4";
					}
					else
					{
						idx = (val_1.IndexOf(",")-1);
						if(idx >=0 && idx+1 < val_1.Length)
							val_1 = System.Text.RegularExpressions.Regex.Match(val_1.Substring(0,idx+1), @"\d+$").Value;
					}
					StaticDbg.__LOG("device model: "+val_0+" vs "+val_1);
					break;
			}

			StaticDbg.__LOG("device model: "+val_0+" "+platform_prototypes_[n].comparison_type_.ToString()+" "+val_1);

			int m_i_val_0 = 0;
			int m_i_val_1 = 0;
			// Ordered comparisons need both values to parse as integers; if either fails to parse,
			// the whole match fails.
			if(platform_prototypes_[n].comparison_type_!= ComparisonType.MATCH_VALUE){
				if(!int.TryParse(val_0, out m_i_val_0)){
					return false;		
				}

				if(!int.TryParse(val_1, out m_i_val_1)){
					return false;		
				}


			}

			switch(platform_prototypes_[n].comparison_type_){
				case (ComparisonType.MATCH_VALUE):
					if(val_0 != val_1){
						return false;
					}
					break;
				case (ComparisonType.LOWER_VALUE):
					// LOWER_VALUE passes only when the device value is strictly below the
					// prototype's; BIGGER_EQUAL_VALUE passes when it is at or above it.
					if(m_i_val_1 >= m_i_val_0){
						return false;
					}
					break;
				case (ComparisonType.BIGGER_EQUAL_VALUE):
					if(m_i_val_1 < m_i_val_0){
						return false;
					}
					break;
			}
		}
		return true;
	}
}
