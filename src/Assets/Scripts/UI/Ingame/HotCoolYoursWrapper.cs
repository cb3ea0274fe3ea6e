/*
 * Displays three momentum level widgets, hot, cool and yours, with only the widget matching the
 * current level active, and replays that widget's background and arrow tweens when the level
 * changes. Awake fills the tween arrays at index 0, 1 and 2 for hot, cool and yours.
 */
using UnityEngine;

public class HotCoolYoursWrapper : CustomMonoBehaviour {

	public MomentumLevel level_hot_;
	public MomentumLevel level_cool_;
	public MomentumLevel level_yours_;
	
	private MomentumSoundLevel sound_level_;
	
	private TweenAlpha[] bg_alpha_ = new TweenAlpha[3];
	private TweenScale[] bg_scale_ = new TweenScale[3];
	private TweenAlpha[] arrow_alpha_ = new TweenAlpha[3];
	private TweenScale[] arrow_scale_ = new TweenScale[3];
	
	/// <summary>
	/// Starts at -1 so that the first setMomentumLevel call always updates the widgets.
	/// </summary>
	public int current_lvl_ = -1;
	
	// Use this for initialization
	void Awake () {
		bg_alpha_[0] = level_hot_.spr_back_.GetComponent<TweenAlpha>();	
		bg_scale_[0] = level_hot_.spr_back_.GetComponent<TweenScale>();	
		arrow_alpha_[0] = level_hot_.spr_arrow_.GetComponent<TweenAlpha>();	
		arrow_scale_[0] = level_hot_.spr_arrow_.GetComponent<TweenScale>();	
		
		bg_alpha_[1] = level_cool_.spr_back_.GetComponent<TweenAlpha>();	
		bg_scale_[1] = level_cool_.spr_back_.GetComponent<TweenScale>();	
		arrow_alpha_[1] = level_cool_.spr_arrow_.GetComponent<TweenAlpha>();	
		arrow_scale_[1] = level_cool_.spr_arrow_.GetComponent<TweenScale>();		
		
		bg_alpha_[2] = level_yours_.spr_back_.GetComponent<TweenAlpha>();	
		bg_scale_[2] = level_yours_.spr_back_.GetComponent<TweenScale>();	
		arrow_alpha_[2] = level_yours_.spr_arrow_.GetComponent<TweenAlpha>();	
		arrow_scale_[2] = level_yours_.spr_arrow_.GetComponent<TweenScale>();	
	}
	
	public void setMomentumLevel(SectionedMomentumLevel level)
	{
		// A level other than LOW, MED or HIGH leaves sound_level_ at its previous value.
		if(level == SectionedMomentumLevel.LOW) //hot
		{
			sound_level_ = MomentumSoundLevel.HOT;
		}
		else if(level == SectionedMomentumLevel.MED) //cool
		{
			sound_level_ = MomentumSoundLevel.COOL;
		}
		else if(level == SectionedMomentumLevel.HIGH) //yours
		{
			sound_level_ = MomentumSoundLevel.YOURS;
		}
		// The sound evaluation is sent on every call, even when the level has not changed.
		ComponentSingleton<MomentumSoundController>.Instance.setEvaluation(sound_level_);
		
		
		// The level's int value indexes the tween arrays, so LOW, MED and HIGH must cast to 0, 1
		// and 2, matching the hot, cool, yours order.
		int levelId = (int) level;
		if(levelId == current_lvl_)
		{
			return;
		}
		current_lvl_ = levelId;
		
		level_hot_.setMomentumActive(level == SectionedMomentumLevel.LOW);
		level_cool_.setMomentumActive(level == SectionedMomentumLevel.MED);
		level_yours_.setMomentumActive(level == SectionedMomentumLevel.HIGH);
		
		// If the hot background has no TweenAlpha, the widgets are still switched but no tween is
		// replayed.
		if(bg_alpha_[0] == null)
		{
			return;
		}
		bg_alpha_[levelId].Reset(); //from & to set otherway round
		bg_alpha_[levelId].Play(true);
		arrow_alpha_[levelId].Reset(); //from & to set otherway round
		arrow_alpha_[levelId].Play(true);
		bg_scale_[levelId].Reset(); //from & to set otherway round
		bg_scale_[levelId].Play(true);
		arrow_scale_[levelId].Reset(); //from & to set otherway round
		arrow_scale_[levelId].Play(true);
	}
}
