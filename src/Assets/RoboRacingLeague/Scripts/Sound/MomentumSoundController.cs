/*
 * Turns trick results into audio. triggerEvaluationSound plays a percent or perfect cue and stores
 * the score. setEvaluation then compares the new momentum level with the previous one to drive
 * music ducking, crowd one-shots and momentum stingers. old_sound_level_ carries the previous
 * level between calls, and the count of COOL results since the last drop decides how loud the
 * crowd gets.
 */
using UnityEngine;
using System.Collections;

public class MomentumSoundController : ComponentSingleton<MomentumSoundController>
{
	public ExclusiveChild scene_controller_;
		
	/// <summary>
	/// If none was assigned, fetches an ExclusiveChild from the same GameObject on first use and
	/// keeps it.
	/// </summary>
	public ExclusiveChild SceneController{
		get{
			if(!scene_controller_){
				scene_controller_ = GetComponent<ExclusiveChild>();
			}
			return scene_controller_;
		}
	}
	
	
	/// <summary>
	/// The crowd and stinger helpers compare against this previous level, so setEvaluation writes
	/// it only as its final step.
	/// </summary>
	public MomentumSoundLevel 	old_sound_level_ = MomentumSoundLevel.FAIL;
	public MomentumSoundLevel 	current_sound_level_ = MomentumSoundLevel.FAIL;
	
	public int num_succ_tricks_in_a_row_ = 0;
	
	/// <summary>
	/// Counts COOL evaluations since reset or since a drop from COOL or YOURS to FAIL; a YOURS in
	/// between does not clear it.
	/// </summary>
	private int cool_counter_ = 0;
	private int yours_counter_ = 0;
	
	/// <summary>
	/// Score stored by triggerEvaluationSound; while it is zero, setEvaluation skips ducking, crowd
	/// sounds and the streak.
	/// </summary>
	public float evaluation_value_ = 0.0f;
	
	void Awake()
	{
		base.Awake();
	}
	
	void Start()
	{
		
	}
	
	/// <summary>
	/// Making HOT the previous level means a following FAIL is handled as an ordinary change rather
	/// than a drop; current_sound_level_ is left untouched.
	/// </summary>
	public void reset()
	{
		old_sound_level_ = MomentumSoundLevel.HOT;
		num_succ_tricks_in_a_row_ = 0;
		
		JukeboxPlayer.Instance.startMusicDucking( AudioMixer.Instance.music_ducking_per_hot_, MomentumSoundLevel.HOT );
		
		cool_counter_ = 0;
		yours_counter_ = 0;
	}
	
	IEnumerator triggerCameraDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		SoundTools.Instance.playSoundOneShot("camera", 0, AudioMixer.Instance.camera_vol_, false, 0.99f, 1.04f, SoundTools.OneShotOutput.DEFAULT);
	}
	
	/// <summary>
	/// Plays a stinger only when the level changes: COOL and YOURS each have one, while FAIL and
	/// HOT play nothing. Staying on YOURS gives a 20-in-100 chance (Random.Range over 0 to 99) of a
	/// camera sound 0.5 to 0.95 seconds later.
	/// </summary>
	void evaluateMomentumTransition(MomentumSoundLevel sound_level)
	{
		
		if(sound_level == MomentumSoundLevel.YOURS){
			
			if(old_sound_level_ == sound_level){
				int random_sound = Random.Range(0, 100);
				
				if(random_sound < 20){
					float delay = Random.Range(0.5f, 0.95f);
					// Started on SoundTools, so the delayed sound does not depend on this
					// component staying active.
					SoundTools.Instance.StartCoroutine( triggerCameraDelayed(delay) );
				}
			}
			
		}
		
		
		if(old_sound_level_ == sound_level) {
			return;
		}
		
		
		float sound_speed = 1.0f;
		float volume = 1.0f;
		
		if(sound_level == MomentumSoundLevel.FAIL){
		}else if(sound_level == MomentumSoundLevel.COOL){
			volume = AudioMixer.Instance.momentum_cool_vol_;
			SoundTools.Instance.playSoundOneShot("momentum_cool", 0, volume, false, sound_speed+0.02f, sound_speed+0.04f, SoundTools.OneShotOutput.MOMENTUM);
		}else if(sound_level == MomentumSoundLevel.YOURS){
			volume = AudioMixer.Instance.momentum_yours_vol_;
			SoundTools.Instance.playSoundOneShot("momentum_yours", 0, volume, false, sound_speed+0.02f, sound_speed+0.04f, SoundTools.OneShotOutput.MOMENTUM);
		}
	}
	
	/// <summary>
	/// Picks crowd one-shots from the new level, the previous level and cool_counter_.
	/// setEvaluation calls this before incrementing the counter. Each "&gt; 30" branch covers 69 of
	/// the 100 values. For example, the third COOL since a drop sees a counter of 2 and plays
	/// clapping plus cheering, small on the 69 side and medium otherwise.
	/// </summary>
	void evaluateCrowd(MomentumSoundLevel sound_level)
	{
		if(sound_level == MomentumSoundLevel.COOL)
		{
			if(cool_counter_ <= 1)
			{
				int random_sound = Random.Range(0, 100);
				
				if(random_sound > 30){
					SoundTools.Instance.playSoundOneShot("crowd_clapping_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}else{
					SoundTools.Instance.playSoundOneShot("crowd_clapping_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}
			}else if(cool_counter_ == 2 || cool_counter_ == 3)
			{
				int random_sound = Random.Range(0, 100);
				
				if(random_sound > 30){
					SoundTools.Instance.playSoundOneShot("crowd_clapping_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
					SoundTools.Instance.playSoundOneShot("crowd_cheering_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}else{
					SoundTools.Instance.playSoundOneShot("crowd_clapping_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
					SoundTools.Instance.playSoundOneShot("crowd_cheering_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}
			}else if(cool_counter_ >=4)
			{
				int random_sound = Random.Range(0, 100);
				
				if(random_sound > 30){
					SoundTools.Instance.playSoundOneShot("crowd_clapping_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
					SoundTools.Instance.playSoundOneShot("crowd_cheering_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}else{
					SoundTools.Instance.playSoundOneShot("crowd_clapping_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
					SoundTools.Instance.playSoundOneShot("crowd_cheering_big", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
				}
			}
		}
		else if(sound_level == MomentumSoundLevel.YOURS)
		{
			int random_sound = Random.Range(0, 100);
			
			if(random_sound > 30){
				SoundTools.Instance.playSoundOneShot("crowd_clapping_med", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_POSITIVE);
			}else{
				SoundTools.Instance.playSoundOneShot("crowd_clapping_big", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_POSITIVE);	
			}
		}
		else if(sound_level == MomentumSoundLevel.FAIL)
		{
			// going from cool to FAIL
			if(old_sound_level_ == MomentumSoundLevel.COOL){
				
				SoundTools.Instance.playSoundOneShot("crowd_wondering_med", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_NEGATIVE);
				int random_sound = Random.Range(0, 100);
				if(random_sound > 30){
					SoundTools.Instance.playSoundOneShot("crowd_booing_small", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_NEGATIVE); 
				}else{
					SoundTools.Instance.playSoundOneShot("crowd_booing_med", 128, 1.0f, 
					false, 0.98f, 1.02f,
					SoundTools.OneShotOutput.CROWD_NEGATIVE); 
				}
			}
			
			// going from yours to FAIL
			if(old_sound_level_ == MomentumSoundLevel.YOURS){
				
				SoundTools.Instance.playSoundOneShot("crowd_wondering_big", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_NEGATIVE);
				int random_sound = Random.Range(0, 100);
				if(random_sound > 30){
					SoundTools.Instance.playSoundOneShot("crowd_booing_med", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_NEGATIVE); 
				}else{
					SoundTools.Instance.playSoundOneShot("crowd_booing_big", 128, 1.0f, 
					false, 0.98f, 1.02f, 
					SoundTools.OneShotOutput.CROWD_NEGATIVE); 
				}
				
			}
		}
		
		// Stacks extra cheering on an upward step: FAIL to COOL adds a medium cheer, and COOL to
		// YOURS adds a medium and a big one.
		if(old_sound_level_ == MomentumSoundLevel.FAIL)
		{
			if(sound_level == MomentumSoundLevel.COOL){
				SoundTools.Instance.playSoundOneShot("crowd_cheering_med", 128, 1.0f, 
				false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE); 
			}
		}
		else if(old_sound_level_ == MomentumSoundLevel.COOL)
		{
			if(sound_level == MomentumSoundLevel.YOURS){
				SoundTools.Instance.playSoundOneShot("crowd_cheering_med", 128, 1.0f, 
				false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE); 
				
				SoundTools.Instance.playSoundOneShot("crowd_cheering_big", 128, 1.0f, 
				false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE); 
			}
		}
		
	}
	
	/// <summary>
	/// Maps each level to its ducking amount from AudioMixer; any level other than these four makes
	/// no ducking call.
	/// </summary>
	void evaluateJukeboxPlayerVolume(MomentumSoundLevel sound_level)
	{
		if(sound_level == MomentumSoundLevel.FAIL){
			JukeboxPlayer.Instance.startMusicDucking( AudioMixer.Instance.music_ducking_per_fail_, sound_level );
		}else{
			switch(sound_level){
				case MomentumSoundLevel.HOT:
				{ 
					JukeboxPlayer.Instance.startMusicDucking( AudioMixer.Instance.music_ducking_per_hot_, sound_level );
					break; 
				}
				case MomentumSoundLevel.COOL:
				{ 
					JukeboxPlayer.Instance.startMusicDucking( AudioMixer.Instance.music_ducking_per_cool_, sound_level );
					break;
				}
				case MomentumSoundLevel.YOURS:
				{ 
					JukeboxPlayer.Instance.startMusicDucking( AudioMixer.Instance.music_ducking_per_yours_, sound_level );
					break;
				}
			}
		}
		
	}
	
	/// <summary>
	/// A drop from COOL or YOURS to FAIL always ducks the music, plays the disappointed crowd and
	/// clears the counters and streak, regardless of score. Any other level only ducks and cheers
	/// when evaluation_value_ is nonzero, but the stinger check and counter increments run either
	/// way.
	/// </summary>
	public void setEvaluation( MomentumSoundLevel sound_level )
	{
		// force fail if we go to fail from < higher > levels
		if( (old_sound_level_ == MomentumSoundLevel.COOL && sound_level == MomentumSoundLevel.FAIL) 
			|| (old_sound_level_ == MomentumSoundLevel.YOURS && sound_level == MomentumSoundLevel.FAIL))
		{
			evaluateJukeboxPlayerVolume(MomentumSoundLevel.FAIL);
			evaluateCrowd(MomentumSoundLevel.FAIL);
			current_sound_level_ = MomentumSoundLevel.FAIL;
			evaluateMomentumTransition(MomentumSoundLevel.FAIL);
			
			cool_counter_ = 0;
			yours_counter_ = 0;
			
			num_succ_tricks_in_a_row_ = 0;
		}
		else
		{
			if(evaluation_value_ != 0){
				
				evaluateJukeboxPlayerVolume(sound_level);
				evaluateCrowd(sound_level);
				
				current_sound_level_ = sound_level;
				
				// Counts every nonzero evaluation that reaches this branch, including a FAIL that
				// follows HOT or FAIL.
				num_succ_tricks_in_a_row_ ++;
			}
			
			evaluateMomentumTransition(sound_level);
			
			if(sound_level == MomentumSoundLevel.COOL){
				cool_counter_ ++;
				
			}
			
			if(sound_level == MomentumSoundLevel.YOURS){
				yours_counter_ ++;
			}
		}
		
		old_sound_level_ = sound_level;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Stores the score for setEvaluation and plays its cue. Pitch is 0.95 up to 50, 1.0 above 50
	/// and below 75, and 1.05 from 75, so a score of 60 plays at 1.0. A score of exactly 100 adds a
	/// crowd sized by the ski controller's momentum level, and a score of 0 or less plays a
	/// wondering crowd with booing.
	/// </summary>
	public void triggerEvaluationSound(float eval)
	{
		evaluation_value_ = eval;
		
		float sound_speed = 0.95f;
		
		if(eval > 50 && eval < 75){
			sound_speed = 1.0f;
		}else if(eval >= 75){
			sound_speed = 1.05f;
		}

		if(eval > 0 && eval != 100){
			SoundTools.Instance.playSoundOneShot("percent", 0, AudioMixer.Instance.percent_vol_, false, sound_speed, sound_speed, SoundTools.OneShotOutput.PERCENT);
		}else if(eval == 100){
			SoundTools.Instance.playSoundOneShot("perfect", 0, AudioMixer.Instance.percent_vol_, false, 1.00f, 1.00f, SoundTools.OneShotOutput.PERFECT);
			
			// 100% is wow lets give some crowd sounds;
			if(SkiRaceGameScene.Instance.ski_controller_.current_momentum_level_ == SectionedMomentumLevel.HIGH){
				SoundTools.Instance.playSoundOneShot("crowd_massive_oneshot", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
			}else if(SkiRaceGameScene.Instance.ski_controller_.current_momentum_level_ == SectionedMomentumLevel.MED){
				SoundTools.Instance.playSoundOneShot("crowd_cheering_big", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
			}else if(SkiRaceGameScene.Instance.ski_controller_.current_momentum_level_ == SectionedMomentumLevel.LOW){
				SoundTools.Instance.playSoundOneShot("crowd_cheering_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE);
			}
		}else{
			SoundTools.Instance.playSoundOneShot("crowd_wondering_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_NEGATIVE);
			// "> 50" holds for 49 of the 100 values, so the medium boo is slightly more likely.
			int random_sound = Random.Range(0, 100);
			if(random_sound > 50){
					SoundTools.Instance.playSoundOneShot("crowd_booing_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_NEGATIVE);
			}else{
					SoundTools.Instance.playSoundOneShot("crowd_booing_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_NEGATIVE);
			}
		}
		
	}
}
