/*
 * Records skier state into a fixed-size array of samples and plays it back. In RECORD, a sample is
 * taken whenever the sampler reports one is due. In PLAY, the recorder walks the array by elapsed
 * time and gives the sampler a four-sample window and a 0–1 factor to interpolate and apply. The
 * sampler subclass creates, fills, applies and schedules every sample, so setInterface must run
 * before UpdateRecording to allocate the buffer. setState rewinds elapsed time, index and
 * last-sample time, except when pausing or resuming. A recording serializes as an Int32 count
 * followed by each sample's own Write.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// One recorded frame; instances come from a ReplacementObjectSamplerBase subclass, which fills and
/// applies them.
/// </summary>
public class SkiRecorderSample : RecordingSample
{
	public float speed_factor_ = 0;

	public float speed_vel_ = 0;
	public float balance_factor_ = 0;
	public float brake_factor_ = 0;
	public float grab_factor_ = 0;
	public float switched_ = 0;

	public float momentum_ = 0;

	public int choice_branch_id_ = 0;

	public SkiTrickDesc trick_desc_ = null;

	public int trick_direction_ = 0;

	public override void Read(BinaryReader reader)
	{
		
	}

	public override void Write(BinaryWriter writer)
	{
		
	}
}

/// <summary>
/// Holds spline points and the initial branch choice; set assigns all six at once.
/// </summary>
public class SkiRecorderSampleHeader : RecordingSampleHeader
{
	public float current_factor_ = 0;
	public int initial_branch_choice_ = 0;
	public SplinePoint last_ = null;
	public SplinePoint current_ = null;
	public SplinePoint next_ = null;
	public SplinePoint prev_ = null;

	public override void Read(BinaryReader reader)
	{

	}

	public override void Write(BinaryWriter writer)
	{

	}

	/// <summary>
	/// Parameter order (prev, current, next, last) differs from the field declaration order, so
	/// check call sites when adding fields.
	/// </summary>
	public void set(float current_factor, SplinePoint prev, SplinePoint current, SplinePoint next, SplinePoint last,int initial_branch_choice)
	{
		this.current_factor_ = current_factor;
		this.last_ = last;
		this.current_ = current;
		this.next_ = next;
		this.prev_ = prev;
		this.initial_branch_choice_ = initial_branch_choice;
	}
}

public class ReplacementSampleSkiRecorder
{
    public enum  RecorderState
    {
        IDLE,
        RECORD,
        PLAY,
        PAUSE
    }

    

    public RecorderState recording_state_ = RecorderState.IDLE;
    /// <summary>
    /// Remembers the state that was active before PAUSE, so setState can tell a resume from a fresh
    /// start.
    /// </summary>
    RecorderState paused_state_ = RecorderState.IDLE;

    public SkiRecorderSampleHeader sample_header_ = null;

    public SkiRecorderSample[] fixed_sample_buffer_ = null;
    /// <summary>
    /// Four-slot window reused every play frame and refilled by SetPlaybackBuffer.
    /// </summary>
    public SkiRecorderSample[] playback_interpolation_sample_ = new SkiRecorderSample[4];
    public int buffer_itt_ = 0;
    /// <summary>
    /// Seconds between samples: it divides buffer_time and is the interval SampleNeeded compares
    /// against.
    /// </summary>
    public float sample_rate_ = 1f;
    public float aproximated_buffer_size_ = 0;

    public SkiRecorderSample interpolated_playback_sample_ = null;

    public float elapsed_time_ = 0;

	public float last_sampled_ = 0;

	public ReplacementObjectSamplerBase sampling_interface_ = null;

	public DelegateWrap<ReplacementSampleSkiRecorder> on_state_change_ = new DelegateWrap<ReplacementSampleSkiRecorder>();

	public bool IsStateIdle
	{
		get { return recording_state_ == RecorderState.IDLE; }
	}

	public bool IsStatePlay
	{
		get { return recording_state_ == RecorderState.PLAY; }
	}
	public bool IsStateRecord
	{
		get { return recording_state_ == RecorderState.RECORD; }
	}
	public bool IsStatePause
	{
		get { return recording_state_ == RecorderState.PAUSE; }
	}

	public float BufferSize
    {
        get {
            return fixed_sample_buffer_ != null ? fixed_sample_buffer_.Length : 0; 
        }
    }

    public void setInterface(ReplacementObjectSamplerBase sampler_interface, float buffer_time)
    {
        sampling_interface_ = sampler_interface;
		interpolated_playback_sample_ = sampling_interface_.createSample();
        // Allocates only when no buffer exists, so a buffer loaded by DeserializeRecording or
        // SetSampleBuffer is kept.
        if (BufferSize <= 0)
        {
            // Example: buffer_time 10 and sample_rate_ 1 give 10, plus two gives 12 slots.
            int _buffer_size = (int)Mathf.Floor(buffer_time / sample_rate_);
            fixed_sample_buffer_ = new SkiRecorderSample[_buffer_size + 2];
            for(uint i = 0; i < fixed_sample_buffer_.Length; i++)
            {
                fixed_sample_buffer_[i] = sampling_interface_.createSample();
            }
            aproximated_buffer_size_ = getAproxBufferSize();
        }


    }

    public void UpdateRecording(float time_delta)
    {

        if (sampling_interface_ == null || !sampling_interface_.isValid())
        {
            return;
        }

        // Once the index has run past the end, IDLE rewinds it to 0 through setState; without
        // this, record would index out of range.
        if (buffer_itt_ >= fixed_sample_buffer_.Length)
        {
            setState(RecorderState.IDLE);
        }

        // PAUSE matches no case, so neither time nor index advances while paused.
        switch (recording_state_)
        {
            case RecorderState.IDLE:
			{
                break;
			}
            case RecorderState.RECORD:
			{
				record(time_delta);
                break;
			}
            case RecorderState.PLAY:
			{
				play(time_delta);
                break;
			}
        }
    }

    void play(float time_delta)
    {
        int _play_head = buffer_itt_;

        // _play_head stays one ahead of buffer_itt_, so buffer_itt_ stops on the last sample not
        // after elapsed_time_. Example: times 0,1,2,3 and elapsed 2.5 stop with buffer_itt_ at 2.
        while (nextSample(ref _play_head) && fixed_sample_buffer_[_play_head].sample_time_ < elapsed_time_)
        {
            buffer_itt_++;
        }

        _play_head = buffer_itt_;
        // Playback ends when no sample follows the current one, because interpolation needs a
        // later sample.
        if (!nextSample(ref _play_head))
        {
            setState(RecorderState.IDLE);
            return;
        }

        // Fraction between the two samples: (2.5-2)/(3-2)=0.5 in the example above; Max prevents
        // division by zero or negative spacing.
        float time_factor_ = (elapsed_time_ - fixed_sample_buffer_[buffer_itt_].sample_time_) / Mathf.Max(0.0001f, fixed_sample_buffer_[_play_head].sample_time_ - fixed_sample_buffer_[buffer_itt_].sample_time_);
		SetPlaybackBuffer(ref playback_interpolation_sample_, buffer_itt_);
		sampling_interface_.SetInterploated(ref interpolated_playback_sample_, time_factor_, ref playback_interpolation_sample_);
		// elapsed_time_ is passed by ref, so the sampler may change it before time_delta is added.
		sampling_interface_.setSample(ref interpolated_playback_sample_, ref elapsed_time_, time_factor_, ref playback_interpolation_sample_);
		elapsed_time_ += time_delta;
    }

    void record(float time_delta)
    {
        // elapsed_time_ 0 forces a sample at the very start; SampleNeeded advances last_sampled_
        // itself.
        if (elapsed_time_ == 0 || sampling_interface_.SampleNeeded(ref last_sampled_, sample_rate_, elapsed_time_))
        {
            sampling_interface_.getSample(ref fixed_sample_buffer_[buffer_itt_], elapsed_time_);
            // Advances buffer_itt_; filling the last slot switches to IDLE, which rewinds the
            // counters.
            if (!nextSample(ref buffer_itt_))
            {
                setState(RecorderState.IDLE);
                return; 
            }
        }
        elapsed_time_ += time_delta;
    }

    /// <summary>
    /// Increments the caller's variable even when the result is false.
    /// </summary>
    bool nextSample(ref int buffer_it)
    {
        buffer_it++;
        return buffer_it < fixed_sample_buffer_.Length;
    }

    public void setStateIdle()
    {
        setState(RecorderState.IDLE);
    }
    public void setStatePlay()
    {
        setState(RecorderState.PLAY);
    }
    public void setStateRecord()
    {
        setState(RecorderState.RECORD);
    }
    public void setStatePause()
    {
        setState(RecorderState.PAUSE);
    }
    public void setState(RecorderState set_state)
    {
        // Computed before the state changes, because it compares the old state.
        bool resumed = recording_state_ == RecorderState.PAUSE && set_state == paused_state_;
        if (recording_state_ != set_state)
        {
            if (set_state == RecorderState.PAUSE)
                paused_state_ = recording_state_;
            recording_state_ = set_state;
            on_state_change_.Invoke(this);
        }
        // Pausing or resuming keeps position; any other call rewinds, including setting the
        // current state again, e.g. PLAY while already playing restarts.
        if (set_state == RecorderState.PAUSE || resumed)
        {
            
            return;
        }
        
        elapsed_time_ = 0;
        buffer_itt_ = 0;
        last_sampled_ = 0;
    }
    /// <summary>
    /// Indices current-1 to current+2, clamped to the buffer; at index 0 the window is 0,0,1,2.
    /// </summary>
    void SetPlaybackBuffer(ref SkiRecorderSample[] playback_buffer, int current_itt)
    {
        playback_buffer[0] = fixed_sample_buffer_[Mathf.Clamp(current_itt - 1, 0, fixed_sample_buffer_.Length - 1)];
        playback_buffer[1] = fixed_sample_buffer_[Mathf.Clamp(current_itt, 0, fixed_sample_buffer_.Length - 1)];
        playback_buffer[2] = fixed_sample_buffer_[Mathf.Clamp(current_itt + 1, 0, fixed_sample_buffer_.Length - 1)];
        playback_buffer[3] = fixed_sample_buffer_[Mathf.Clamp(current_itt + 2, 0, fixed_sample_buffer_.Length - 1)];
    }


    public bool SerializeRecording(ref BinaryWriter writer)
    {
        writer.Write(fixed_sample_buffer_.Length);
        foreach (SkiRecorderSample a in fixed_sample_buffer_)
        {
            a.Write(writer);
        }

        return true;
    }

    /// <summary>
    /// Replaces the buffer with one sized by the stored count; the given interface only creates
    /// samples and is not stored.
    /// </summary>
    public bool DeserializeRecording(ReplacementObjectSamplerBase sample_interface, ref BinaryReader reader)
    {
        int _buffer_size = reader.ReadInt32();
        fixed_sample_buffer_ = new SkiRecorderSample[_buffer_size];

        for (int i = 0 ; i < _buffer_size; i++) 
        {
            fixed_sample_buffer_[i] = sample_interface.createSample();
            fixed_sample_buffer_[i].Read(reader);
        }
        aproximated_buffer_size_ = getAproxBufferSize();
        return true;
    }

    /// <summary>
    /// Rejects null or empty arrays and keeps the array reference itself.
    /// </summary>
    public bool SetSampleBuffer(SkiRecorderSample[] samples)
    {
        if (samples == null || samples.Length <= 0)
        {
            return false;
        }
        fixed_sample_buffer_ = samples;
        aproximated_buffer_size_ = getAproxBufferSize();
        return true;
    }

    public float getAproxBufferSize()
    {
        return 0;
    }
}


public abstract class ReplacementObjectSamplerBase : CustomMonoBehaviour
{
	public abstract SkiRecorderSample createSample();
	public abstract SkiRecorderSampleHeader createSampleHeader();
	public abstract void getSample(ref SkiRecorderSample set_to_sample_, float elapsed_time_);
	public abstract void setSample(ref SkiRecorderSample interpolated_playback_sample_, ref float elapsed_time_, float time_factor, ref SkiRecorderSample[] playback_interpolation_sample_);
	public abstract void SetInterploated(ref SkiRecorderSample set_to, float factor, ref SkiRecorderSample[] samples_4);

	protected ReplacementSampleSkiRecorder recording_manager_ = new ReplacementSampleSkiRecorder();

	public virtual bool isValid()
	{
		return true;
	}

	/// <summary>
	/// Moves last_sampled_ forward by one interval, not to elapsed time, so lag is caught up one
	/// sample per call. Example: rate 0.1, last 0, elapsed 0.25 gives true and last 0.1; elapsed
	/// 0.26 then gives true and last 0.2.
	/// </summary>
	public virtual bool SampleNeeded(ref float last_sampled_, float sample_rate_,float elapsed_time_)
	{
		if (Mathf.Abs(elapsed_time_ - last_sampled_) > sample_rate_)
		{
			last_sampled_ += sample_rate_;
			return true;
		}
		return false;
	}
}
