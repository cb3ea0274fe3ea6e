/*
 * One momentum widget: it shows or hides its back and arrow sprites and switches the label between
 * the active and inactive colors.
 */
using UnityEngine;

public class MomentumLevel : CustomMonoBehaviour {
	public Color inactive_text_color_;
	public Color active_text_color_;

	public UILabel lbl_text_;
	public UISprite spr_back_;
	public UISprite spr_arrow_;

	public void setMomentumActive(bool set_active)
	{
		spr_back_.cachedGameObject.SetActive(set_active);	
		spr_arrow_.cachedGameObject.SetActive(set_active);	
		if(set_active)
		{
			lbl_text_.color = active_text_color_;
		}
		else
		{
			lbl_text_.color = inactive_text_color_;
		}
	}
}
