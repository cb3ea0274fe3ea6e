using UnityEngine;

/// <summary>
/// Drives the trick target panels. StartPanelAnim fades the center panel out and OnAnimFinished
/// fades it back in, while StartEvaluationAnim shows the result text and plays the trick background
/// tweens. panel_anim_active_ is true from the start of the fade-out until it completes, and
/// SpeedBarWrapper.setTargetFactor skips its layout during that time.
/// </summary>
public class TrickTargetWrapper : CustomMonoBehaviour {

	public UISprite 	Scaled_target_;
	public UILabel		trick_text_;
	public UISprite		center_;
	public UISprite 	text_back_;
	
	private TweenPosition 	position_;
	
	private UIPanel         panel_;
	private UIPanel         trick_panel_;
	private bool			panel_anim_active_ = false;
	private TweenScale		trickbg_scale_;
	private TweenAlpha		trickbg_alpha_;
	
	private TweenAlpha[] alpha_ = new TweenAlpha[2];
	private TweenAlpha[] zone_alpha_ = new TweenAlpha[2];
	// Use this for initialization
	void Awake () {
		Transform panelSource = center_.transform.parent;
		panel_ = panelSource.GetComponent<UIPanel>();
		
		alpha_[0] = panelSource.GetComponent<TweenAlpha>();
		// Registers the callback that turns a finished fade-out into a fade-in.
		alpha_[0].onFinished = OnAnimFinished;

		 panelSource = trick_text_.transform.parent;
		trick_panel_ = panelSource.GetComponent<UIPanel>();

		trickbg_scale_ = panelSource.GetComponent<TweenScale>();
		trickbg_alpha_ = panelSource.GetComponent<TweenAlpha>();
	}
	
	public void StartPanelAnim()
	{
		panel_anim_active_  = true;
		
		alpha_[0].from = 1.0f;
		alpha_[0].to = 0.0f;
		alpha_[0].Reset(); //from & to set otherway round
		alpha_[0].Play(true);
	}
	
	public bool PanelAnimActive()
	{
		return (panel_anim_active_);
	}
	
	public void StartZoneAnim()
	{
	}
	
	
	public void ResetTrickPanel()
	{
		// Null before Awake has run, or when the trick text's parent has no UIPanel.
		if(trick_panel_ == null)
		{
			return;
		}
		trickbg_scale_.enabled = false;
		trickbg_alpha_.enabled = false;
		
		trick_panel_.alpha = 1.0f;
		trick_panel_.transform.localScale = Vector3.one;
		
		trick_text_.text = string.Empty;
	}
	
	public void StartEvaluationAnim(float eval)
	{	
		// An eval of zero or less shows the localized MISS and shrinks the background toward 0.3.
		// For example, 75 shows 75% and grows the background toward 3.
		trick_text_.text = eval <= 0 ? Localization.Localize("MISS") : eval.ToString()+"%";
		ComponentSingleton<MomentumSoundController>.Instance.triggerEvaluationSound(eval);
		
		float scaleTarget = eval > 0.0f ? 3.0f : 0.3f;
		
		trickbg_scale_.to = new Vector3(scaleTarget, scaleTarget, 1.0f);
		trickbg_scale_.Reset();
		trickbg_scale_.Play(true);

		trickbg_alpha_.Reset();
		trickbg_alpha_.Play(true);
	}
	
	private void OnAnimFinished(UITweener tweener)
	{
		StaticDbg.__LOG("OnAnimFinished ");
	
		// Only the fade-out ends with alpha at 0. When the following fade-in finishes the alpha is
		// above zero, so the cycle stops there.
		if(panel_.alpha <= 0)
		{
			panel_anim_active_ = false;
			
			alpha_[0].from = 0.0f;
			alpha_[0].to = 1.0f;
			alpha_[0].Reset(); //from & to set otherway round
			alpha_[0].Play(true);
		}
		
	}
}
