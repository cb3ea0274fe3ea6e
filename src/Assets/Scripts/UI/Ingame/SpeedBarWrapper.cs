using UnityEngine;

/// <summary>
/// Lays out the speed bar. It moves and stretches the trick target window to a speed range, sizes
/// the text background to the trick name and scales the fill bar to the current factor, all
/// measured in the local span from min_pos_ to max_pos_.
/// </summary>
public class SpeedBarWrapper : CustomMonoBehaviour {

	public TrickTargetWrapper trick_target_;
	
	public Transform min_pos_;
	public Transform max_pos_;
	
	public UISprite  scaled_bar_;
	
	private TweenColor 	 color_;
	private TweenAlpha 	 alpha_;
	
	private Color		bar_color_;
	
	private float       font_width_ = 1.0f;

	private void Awake () {
		font_width_ = trick_target_.trick_text_.transform.localScale.x;
		color_ = scaled_bar_.GetComponent<TweenColor>();
		alpha_ = scaled_bar_.GetComponent<TweenAlpha>();
		bar_color_ = scaled_bar_.color;
	}
	
	public void setTargetFactor(FloatRange target_range, string trick_string_)
	{
		// Nothing changes while the trick target panel is fading out.
		if( trick_target_.PanelAnimActive())
		{ 
			return;
		}
		float center_ = 	target_range.getCenter();
		// The position is an offset from the local origin with Y dropped. Example: with a span of
		// 200 in x and a range of 0.4 to 0.6, the center 0.5 gives x 100, and the width 0.2 gives
		// an x scale of 40.
		Vector3 target_position_ = ((max_pos_.localPosition - min_pos_.localPosition) * center_);
		trick_target_.MyTransform.localPosition = VectorUtil.NoY(target_position_);
	
		Vector3 target_scale_ = VectorUtil.NoY((max_pos_.localPosition - min_pos_.localPosition) * target_range.getRange());
		target_scale_.y = trick_target_.Scaled_target_.transform.localScale.y;
		trick_target_.Scaled_target_.transform.localScale = target_scale_;
		
		trick_target_.trick_text_.text = trick_string_;
		
		Transform newBG = trick_target_.text_back_.transform;
		Vector2 textLenghtpx = trick_target_.trick_text_.font.CalculatePrintedSize(trick_target_.trick_text_.text, false, UIFont.SymbolStyle.None) * font_width_;
		
		// The width is the printed text width times the label's x scale, rounded up, plus 60, and
		// never less than 154. A text 70 wide gives 130, which is raised to 154.
		float newBGWidth_ = Mathf.CeilToInt(textLenghtpx.x) + 60; //+ color bar wchich is 30wide
		if(newBGWidth_ < 154.0f)
		{
			newBGWidth_ = 154.0f;
		}
		newBG.localScale = new Vector3(newBGWidth_, newBG.localScale.y, 1.0f);
	}
	
	public void setBarFactor(float factor_)
	{
		Vector3 bar_scale_ = scaled_bar_.cachedTransform.localScale;
		// The scale stays above zero even for a factor of zero or below.
		bar_scale_.x = Mathf.Max( 0.0001f, ((max_pos_.localPosition - min_pos_.localPosition) * factor_).x);
		scaled_bar_.cachedTransform.localScale = bar_scale_;
	}
	
	public void setColor(Color setColor)
	{
		trick_target_.Scaled_target_.color = setColor;
		trick_target_.text_back_.color = setColor;
		trick_target_.center_.color = setColor;
	}
	
	public void StartBarEvalAnim(bool success)
	{
		// success is not read; every call replays the same alpha tween.
		alpha_.Reset(); //from & to set otherway round
		alpha_.Play(true);
	}
	
	public void ResetBarColor()
	{
	}
}
