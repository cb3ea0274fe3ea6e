/*
 * Links a SkiController to a ReplacementSampleSkiRecorder so that a ski run can be recorded and
 * played back. getSample captures the controller's state into a sample. SetInterploated blends
 * four neighbouring samples, and setSample pushes the blended result back into the controller. A
 * buffer must be installed with resetBuffer or setBuffer, and setSkiController must be called,
 * before Update or any recording call runs, because both the manager and the controller are used
 * without null checks. Every change of the manager's state to idle is passed on through
 * on_recording_stoped_.
 */
using UnityEngine;

public class SkiRecorder : ReplacementObjectSamplerBase {

	private SkiController ski_controller_;
	/// <summary>
	/// Fired with this recorder each time the manager reports a switch to the idle state, whether
	/// the switch ended a recording or a playback.
	/// </summary>
	public DelegateWrap<SkiRecorder> on_recording_stoped_ = new DelegateWrap<SkiRecorder>();
	
	private void Update()
	{
		// Advances the manager by the frame time on every frame; the manager's own state decides
		// whether that records, plays back or does nothing.
		recording_manager_.UpdateRecording(Time.deltaTime);
	}
	
	public void setSkiController(SkiController ski_controller)
	{
		ski_controller_ = ski_controller;
	}
	
	public override SkiRecorderSample createSample()
	{
		return new SkiRecorderSample();
	}


	public override SkiRecorderSampleHeader createSampleHeader()
	{
		return new SkiRecorderSampleHeader();
	}


	/// <summary>
	/// Copies the controller's current values into the sample stamped with elapsed_time_; the trick
	/// direction and the switch flag are read from animation parameters on the animation controller
	/// and truncated to int.
	/// </summary>
	public override void getSample(ref SkiRecorderSample set_to_sample_, float elapsed_time_) 
	{
		set_to_sample_.sample_time_		= elapsed_time_;
		set_to_sample_.balance_factor_	= ski_controller_.balance_factor_;
		set_to_sample_.brake_factor_	= ski_controller_.brake_factor_;
		set_to_sample_.grab_factor_		= ski_controller_.grab_factor_;
		set_to_sample_.speed_factor_	= ski_controller_.test_speed_.Value;
		set_to_sample_.speed_vel_		= ski_controller_.test_speed_.DampVel;
		set_to_sample_.choice_branch_id_= ski_controller_.Follower.branch_choice_;
		
		set_to_sample_.trick_desc_ = ski_controller_.getTrick();
		set_to_sample_.trick_direction_ = (int) ski_controller_.trick_dir_param_.getParamValue(ski_controller_.animation_controller_);
		set_to_sample_.switched_ = (int) ski_controller_.switch_param_.getParamValue(ski_controller_.animation_controller_);
		set_to_sample_.momentum_ = ski_controller_.momentum_factor_;
	}
	
	/// <summary>
	/// Only the already blended sample is applied; elapsed_time_, time_factor and the raw sample
	/// array are not read here. Speed is restored through Reset with both its value and its damping
	/// velocity, so the damped speed carries on from the recorded motion.
	/// </summary>
	public override void setSample(ref SkiRecorderSample interpolated_playback_sample_, ref float elapsed_time_, float time_factor, ref SkiRecorderSample[] playback_interpolation_sample_) 
	{
		ski_controller_.setBalance(interpolated_playback_sample_.balance_factor_);
		ski_controller_.setBreakFactor(interpolated_playback_sample_.brake_factor_);
		ski_controller_.test_speed_.Reset(interpolated_playback_sample_.speed_factor_, interpolated_playback_sample_.speed_vel_);
		ski_controller_.Follower.branch_choice_ = interpolated_playback_sample_.choice_branch_id_;
		ski_controller_.setTrick(interpolated_playback_sample_.trick_desc_, interpolated_playback_sample_.trick_direction_, interpolated_playback_sample_.switched_);
		ski_controller_.setGrab(interpolated_playback_sample_.grab_factor_, false);
		ski_controller_.momentum_factor_ = interpolated_playback_sample_.momentum_;
	}
	
	/// <summary>
	/// Continuous values are blended with a Hermite curve over all four samples at factor. The
	/// trick, its direction and momentum are copied whole from index 2, and the branch choice from
	/// index 3, so these change in a step rather than blending.
	/// </summary>
	public override void SetInterploated( ref SkiRecorderSample set_to, float factor, ref SkiRecorderSample [] samples_4 )
	{
		set_to.speed_factor_ = FloatUtil.getHermitePoint(factor, samples_4[0].speed_factor_, samples_4[1].speed_factor_, samples_4[2].speed_factor_, samples_4[3].speed_factor_);
		set_to.brake_factor_ = FloatUtil.getHermitePoint(factor, samples_4[0].brake_factor_, samples_4[1].brake_factor_, samples_4[2].brake_factor_, samples_4[3].brake_factor_);
		set_to.speed_vel_    = FloatUtil.getHermitePoint(factor, samples_4[0].speed_vel_,    samples_4[1].speed_vel_,    samples_4[2].speed_vel_,    samples_4[3].speed_vel_);
		set_to.balance_factor_    = FloatUtil.getHermitePoint(factor, samples_4[0].balance_factor_,    samples_4[1].balance_factor_,    samples_4[2].balance_factor_,    samples_4[3].balance_factor_);
		set_to.choice_branch_id_  = samples_4[3].choice_branch_id_;
		
		set_to.grab_factor_  = FloatUtil.getHermitePoint(factor, samples_4[0].grab_factor_,    samples_4[1].grab_factor_,    samples_4[2].grab_factor_,    samples_4[3].grab_factor_);
		set_to.trick_desc_ = samples_4[2].trick_desc_;
		set_to.trick_direction_   = samples_4[2].trick_direction_;
		set_to.switched_   = FloatUtil.getHermitePoint(factor, samples_4[0].switched_,    samples_4[1].switched_,    samples_4[2].switched_,    samples_4[3].switched_);
		set_to.momentum_          = samples_4[2].momentum_;
	}

	/*
	 * Recorder interface
	 */
	 
	public ReplacementSampleSkiRecorder getSampleRecorder(){return recording_manager_;}

	public void resetBuffer()						
	{
		setBuffer(new ReplacementSampleSkiRecorder());
	}
	
	public void setBuffer(ReplacementSampleSkiRecorder new_manager_)
	{
		// Detaches the old manager's state callback first, so that a replaced buffer can no longer
		// raise on_recording_stoped_.
		clearBuffer();
		
		recording_manager_ = new_manager_;
		// Every buffer installed here gets the same rate and the same 20.0f passed to
		// setInterface, overwriting whatever the new manager held before.
		recording_manager_.sample_rate_ = 0.33f;
		recording_manager_.setInterface(this, 20.0f);

		recording_manager_.on_state_change_.addDelegate		( new DelegateWrap<ReplacementSampleSkiRecorder>.GenericDelegate(this.recordingStateChange)		);
	
	}
	
	public void clearBuffer()
	{
		if(recording_manager_ != null)
		{
			recording_manager_.on_state_change_.removeDelegate		( new DelegateWrap<ReplacementSampleSkiRecorder>.GenericDelegate(this.recordingStateChange)	);
		}
		
		recording_manager_ = null;
	}
	
	
	public void beginRecording()
	{
		recording_manager_.setStateRecord();
	}
	
	public void stopRecording()
	{
		recording_manager_.setStateIdle();
		
		// Runs one manager update with zero elapsed time right after the switch to idle, instead
		// of waiting for the next frame's Update.
		recording_manager_.UpdateRecording(0.0f);
	}
	
	public void playBackRecording()
	{
		recording_manager_.setStatePlay();
	}
	
	
	
	
	public void recordingStateChange(ReplacementSampleSkiRecorder recorder)
	{
		if(recorder.IsStateIdle)
		{
			on_recording_stoped_.Invoke(this);
		}
	}
	
	
	
	/// <summary>
	/// Stores the spline factor, the four spline points of current_sample_ and the starting branch
	/// choice as the manager's header, replacing any header set earlier.
	/// </summary>
	public void setHeader(float current_factor, SplineSample4 current_sample_, int initial_branch_choice_)
	{
		SkiRecorderSampleHeader header_toWrite = createSampleHeader();
		header_toWrite.set(current_factor , current_sample_.Prev, current_sample_.Current, current_sample_.Next, current_sample_.Last, initial_branch_choice_);

		recording_manager_.sample_header_ = header_toWrite;
	}



}
