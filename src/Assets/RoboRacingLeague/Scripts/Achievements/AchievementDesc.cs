/*
 * Achievement asset with display text, images and the features it unlocks. Localized title and
 * description keys are lockey_Id_ plus _TITLE or _DESC, and processUnlock copies the Completed
 * value into each linked feature.
 */
using UnityEngine;


public class AchievementDesc : Achievement
{
	public string display_name_ = string.Empty;
	[Multiline]
	public string text_desc_ = " ";

	public FeatureDesc[] unlocked_feature_;
	public int unlocked_feature_section_ = 0;
	
	public string lockey_Id_ = "MENU_ACHIEVEMENT0";
	
	public string pic_id_;
	public Texture big_img_;

	public string LocedName
	{
		get{ 
			return Localization.Localize(lockey_Id_+"_TITLE");
		}
	}

	public string LocedDesc
	{
		get{ 
			return Localization.Localize(lockey_Id_+"_DESC");
		}	
	}
	
	public void processUnlock()
	{
		if(unlocked_feature_ == null) return;
		for(int i=0; i< unlocked_feature_.Length; ++i){
			if(!unlocked_feature_[i]) continue;
			if(unlocked_feature_section_ >= unlocked_feature_[i].choice_enabled_transforms_.Length) continue;
			
			// The length check above skips features with too few slots, so section 2 needs at
			// least three choice entries.
			unlocked_feature_[i].choice_enabled_transforms_[ArrayUtil.clampLength(unlocked_feature_section_, unlocked_feature_[i].choice_enabled_transforms_.Length)] = Completed;
		}
	}
}
