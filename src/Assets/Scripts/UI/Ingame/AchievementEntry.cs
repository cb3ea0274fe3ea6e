/*
 * Shows one achievement row. Assigning AchievementDesc fills in the icon and the localized name,
 * and ApplyActiveState shows the achieved sprite only when that description is completed.
 */
using UnityEngine;

public class AchievementEntry : MonoBehaviour {

	public UILabel label1_;
	public UISprite sprite_;
	public UISprite sprite_achieved_;
	
	private AchievementDesc achievement_desc_;
	
	public AchievementDesc AchievementDesc
	{
		set 
		{
			achievement_desc_ = value;
			sprite_.spriteName = achievement_desc_.pic_id_;
			label1_.text = achievement_desc_.LocedName;
		}
		get 
		{
			return achievement_desc_;
		}
	}
	
	public void ApplyActiveState()
	{
		// AchievementDesc must have been assigned first.
		sprite_achieved_.gameObject.SetActive(this.AchievementDesc.Completed);
	}
}
