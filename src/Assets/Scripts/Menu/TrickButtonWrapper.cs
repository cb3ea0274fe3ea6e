/*
 * Fills one trick button in a selection list. It parents the button to a slot, flips its label for
 * upside-down slots, widens its sprite to fit the name, and starts staggered scale and alpha
 * tweens. Each animated button also schedules a pair of sounds on the SoundTools instance and
 * raises the shared pitch on AudioMixer, so successive buttons play at rising pitch.
 */
using UnityEngine;
using System.Collections;

public class TrickButtonWrapper : CustomMonoBehaviour
{
	public SkiTrickDesc trick_desc_;

	public UISprite sprite_;
	public UISprite switch_sprite_;
	public UIButtonMessage button_message_;
	public UILabel label_;
	public Transform ref_pos_label_;
	public Transform ref_pos_label_flipped_;
	public UISprite sprite_locked_;

	private TweenScale scaler_;
	private TweenAlpha alpha_;
	
	private float font_width_ = 1f;
	
	private void Awake()
	{
		font_width_ = label_.transform.localScale.x;
		
		scaler_ = GetComponent<TweenScale>();
		alpha_ = GetComponent<TweenAlpha>();
	}

	// if trick is null, shouldn't show up..
	public void setTrick(int num_in_list, Transform transform, SkiTrickDesc trick_desc)
	{
		// The lock sprite is hidden for every call, including a null trick, which hides the whole
		// button and returns.
		sprite_locked_.gameObject.SetActive(false);
		
		trick_desc_ = trick_desc;
		if (trick_desc_ == null)
		{
			MyGameObject.SetActive(false);
			return;
		}

		MyTransform.parent = transform;
		MyTransform.localPosition = Vector3.zero;
		MyTransform.localScale = Vector3.one;
		MyTransform.localRotation = Quaternion.identity;

		// Slots rotated more than 90 and less than 270 degrees get the flipped label position and
		// a 180 degree label turn.
		bool flipped = transform.localRotation.eulerAngles.z > 90.0f && transform.localRotation.eulerAngles.z < 270.0f;
		
		if(flipped)
		{
			label_.transform.localPosition = ref_pos_label_flipped_.localPosition;
			label_.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		}
		else
		{
			label_.transform.localPosition = ref_pos_label_.localPosition;
			label_.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		MyGameObject.SetActive(true);
		label_.text = trick_desc_.TrickName;
		
		if (trick_desc.switched_)
		{
			switch_sprite_.enabled = true;
		}
		else
		{
			switch_sprite_.enabled = false;
		}
		
		Transform sprite_trans = sprite_.transform;
		// The printed size is scaled by the label's x scale captured in Awake, then padded by 60
		// with a floor of 154; for example, 50 wide at scale 1.5 gives 75, then 135, raised to
		// 154.
		Vector2 label_size = label_.font.CalculatePrintedSize(label_.text, false, UIFont.SymbolStyle.None) * font_width_;
		float new_width = Mathf.CeilToInt(label_size.x) + 60;
		
		if (new_width < 154)
		{
			new_width = 154;
		}
		
		sprite_trans.localScale = new Vector3(new_width,
		                                             sprite_trans.localScale.y, 1f);
		
		// Staggers the tweens by list slot: index 0 waits 0.15 seconds, index 2 waits 0.45.
		float slot_delay = (num_in_list+1) * 0.15f;
		if (scaler_ != null)
		{
			scaler_.delay = slot_delay;
			scaler_.Reset();
			scaler_.Play(true);

			// The coroutine runs on the SoundTools instance, so its lifetime follows that object
			// rather than this button. It receives the pitch value from before the increment
			// below.
			ComponentSingleton<SoundTools>.Instance.StartCoroutine(triggerAddTrickSFX(scaler_.delay, ComponentSingleton<AudioMixer>.Instance.add_trick_base_pitch_));

			ComponentSingleton<AudioMixer>.Instance.add_trick_base_pitch_ += ComponentSingleton<AudioMixer>.Instance.add_trick_base_pitch_increase_;
		}
		
		if (alpha_ != null)
		{
			alpha_.delay = slot_delay;
			alpha_.Reset();
			alpha_.Play(true);
		}
	}

	IEnumerator triggerAddTrickSFX(float delay, float pitch)
	{
		// Waits on the race scene's real-time clock, checking once per frame.
		float timestamp = ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTime + delay;

		while(ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTime < timestamp)
		{
			yield return false;
		}

		ComponentSingleton<SoundTools>.Instance.playSoundOneShot("add_trick_base", 0, ComponentSingleton<AudioMixer>.Instance.add_trick_base_vol_, false, pitch, pitch, SoundTools.OneShotOutput.ADD_TRICK_BASE);

		ComponentSingleton<SoundTools>.Instance.playSoundOneShot("add_trick", 0, ComponentSingleton<AudioMixer>.Instance.add_trick_vol_, false, 1, 1, SoundTools.OneShotOutput.ADD_TRICK);
	}
	
	public void setSwitchEnabled(bool enabled_)
	{
		if (switch_sprite_)
		{
			switch_sprite_.cachedGameObject.SetActive(enabled_);
		}
	}
}
