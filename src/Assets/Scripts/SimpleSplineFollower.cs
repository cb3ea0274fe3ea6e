/*
 * Moves a transform along a chain of spline segments at a speed in distance per second, scaled by
 * the spline's speed curve. A four-point window (spline_sample_) holds the segment being
 * travelled, Current→Next, together with its neighbours. Update advances a 0..1 fraction through
 * that segment and carries any overshoot into the following segments through setNextIndex. It then
 * places and orients the transform from samples of that segment. Delegates let other code choose
 * branches and react to control points and to the end of the path. Trigger enter and exit events
 * switch between a camera found under the trigger and follow_cam_.
 */
using UnityEngine;

public class SimpleSplineFollower : CustomMonoBehaviour
{

    public SimpleSpline target_spline_;

    /// <summary>
    /// Distance per second before the spline's speed curve scales it.
    /// </summary>
    public float speed_ = 1;
    public Transform target_transform_;

    /// <summary>
    /// Offset in the segment's 0..1 parameter, not in world units, used to sample ahead of and
    /// behind the current point for orientation.
    /// </summary>
    public float forward_distance_ = .3f;

    public SplineSample4 spline_sample_ = new SplineSample4();
    /// <summary>
    /// Index of the out connection taken when the window reaches the end of a spline; setNextIndex
    /// reads it, and a branch delegate such as RandomChoices normally writes it.
    /// </summary>
    public int	branch_choice_;
    /// <summary>
    /// Search start for SimpleSpline.getEaualizedPrec, kept between frames and reset to 0 whenever
    /// the segment changes.
    /// </summary>
    private int cache_index_;

    private SimpleSplineFollowerDelegate 
        on_finished_delegate_, 
        on_branch_delegate_, 
        on_cp_delegate_;

    /// <summary>
    /// Position along Current's whole spline as a 0..1 fraction, recomputed at the end of each
    /// Update and read again next frame as input to the speed curve.
    /// </summary>
    public float current_progress_;
    /// <summary>
    /// Fraction 0..1 through the segment Current→Next, restarting at 0 on each segment change.
    /// </summary>
    public float last_section_prec_ ;
    /// <summary>
    /// Length of the current segment, used to turn distance into fraction and back.
    /// </summary>
    public float section_distance_;

    public void addFinishedDelegate(SimpleSplineFollowerDelegate on_finished_delegate)
    {
        on_finished_delegate_ += on_finished_delegate;
    }
    public void removeFinishedDelegate(SimpleSplineFollowerDelegate on_finished_delegate)
    {
        on_finished_delegate_ -= on_finished_delegate;
    }

    public void addBranchDelegate(SimpleSplineFollowerDelegate on_branch_delegate)
    {
        on_branch_delegate_ += on_branch_delegate;
    }
    public void removeBranchDelegate(SimpleSplineFollowerDelegate on_branch_delegate)
    {
        on_branch_delegate_ -= on_branch_delegate;
    }

    public void addControlPointDelegate(SimpleSplineFollowerDelegate on_cp_delegate)
    {
        on_cp_delegate_ += on_cp_delegate;
    }
    public void removeControlPointDelegate(SimpleSplineFollowerDelegate on_cp_delegate)
    {
        on_cp_delegate_ -= on_cp_delegate;
    }

    public float CurrentPrec { get { return last_section_prec_; } }
    
    public bool enable_debug_drawing_;
    public bool randomize_branches_ = true;
    public bool use_equalized_prec = true;

    public GameObject cam_current;
    public Camera follow_cam_;

    /// <summary>
    /// Falls back to MyTransform when no transform is assigned, and registers random branch choice
    /// before any segment change can happen.
    /// </summary>
    void Start()
    {
        if (!target_transform_) target_transform_ = MyTransform;
        if (target_spline_) setTargetSpline(target_spline_);
        if (randomize_branches_)
            addBranchDelegate(new SimpleSplineFollowerDelegate(RandomChoices));
    }

    /// <summary>
    /// Restarts following from the first point of spline: the state is reset, the window is
    /// rebuilt, and the transform is snapped there facing the first point's forward. A null spline
    /// is stored and nothing else changes.
    /// </summary>
    public void setTargetSpline (SimpleSpline spline)
    {
        target_spline_ = spline;
        if (!target_spline_) return;

        // The initial out branch is chosen before init because init uses out_branch_id_ to fill
        // Next and Last.
        if (randomize_branches_)
            spline_sample_.out_branch_id_ = UnityEngine.Random.Range(0, target_spline_.NumOutConnections);
        
        spline_sample_.init(target_spline_.FirstPoint);
        // Seeding last_frame_pos_ makes the first Update place the transform at the start point.
        last_frame_pos_ = target_spline_.FirstPoint.getPos();
        current_progress_ = 0;
        last_section_prec_ = 0;
        section_distance_ = spline_sample_.getSampleDistance();
        
        if (target_transform_)
        {
            target_transform_.position = target_spline_.FirstPoint.getPos();
            target_transform_.LookAt(target_spline_.FirstPoint.getPos() + target_spline_.FirstPoint.getSplineFroward(), target_spline_.FirstPoint.getUp());
        }
    }

    /// <summary>
    /// Advances the window one point. The branch delegate runs first, and only when Last is the
    /// final point of its spline, so that branch_choice_ is set before setNextBuffer uses it to
    /// find the point after Last.
    /// </summary>
    private void setNextIndex()
    {
        if (on_branch_delegate_ != null && spline_sample_.Last.SplineIndex == spline_sample_.Last.Spline.NumPoints - 1)
            on_branch_delegate_.Invoke(this);

        spline_sample_.setNextBuffer(branch_choice_);
        last_section_prec_		= 0;

        // The equalized table now belongs to the new segment, so the old search position no longer
        // applies.
        cache_index_ = 0;
        section_distance_		= spline_sample_.getSampleDistance();
        if (on_cp_delegate_ != null) on_cp_delegate_.Invoke(this);
    }

    void Update()
    {
        if (!target_spline_ || Time.deltaTime <= 0) return;
        // The speed curve applies only while Current and Next lie on the same spline; on a segment
        // leading into another spline the factor is 1.
        float current_spline_speed = 
            spline_sample_.Current.Spline == spline_sample_.Next.Spline? 
            spline_sample_.Current.Spline.spline_speed_.Evaluate(current_progress_) : 1;
        float d_distance = speed_ * current_spline_speed * Time.deltaTime;
        // Example: speed_ 2, curve factor 1 and deltaTime 0.05 give d_distance 0.1; with
        // section_distance_ 0.5 that is d_prec 0.2.
        float d_prec = d_distance / section_distance_;

        float new_prec = use_equalized_prec? 
            SimpleSpline.getEaualizedPrec( spline_sample_.Current.getEqualizedPrecToNextPoint(spline_sample_.out_branch_id_), last_section_prec_ + d_prec, ref cache_index_)
            : last_section_prec_ + d_prec;

        // On the final segment, with no point beyond Next, reaching 1 disables the component so
        // Update stops, and the finished delegate is called once.
        if (!spline_sample_.HasMoreSamples && new_prec >= 1)
        {
            enabled = false;
            if (on_finished_delegate_ != null) on_finished_delegate_.Invoke(this);
            return;
        }

        // Each pass moves to the next segment and carries the leftover distance into it. Example:
        // new_prec 1.1 on a segment 0.5 long leaves 0.05; if the next segment is 0.25 long, the
        // new fraction is 0.2. Several short segments can be crossed in one frame.
        while (new_prec > 1)
        {
            float overflow = Mathf.Abs(1 - new_prec) * section_distance_;
            setNextIndex();
            d_distance = overflow;
            d_prec = d_distance / section_distance_;
            new_prec = use_equalized_prec ? 
                SimpleSpline.getEaualizedPrec(spline_sample_.Current.getEqualizedPrecToNextPoint(spline_sample_.out_branch_id_), last_section_prec_ + d_prec, ref cache_index_)
                : last_section_prec_ + d_prec;            
        }

        last_section_prec_ = new_prec;
        float f = new_prec;

        Vector3 sample_position		= SimpleSpline.GetSample(f, spline_sample_.Prev, spline_sample_.Current, spline_sample_.Next, spline_sample_.Last);

        // slerping orientation with surrounding samples to minimize orientation changes a bit
        Vector3 forw_spher = SimpleSpline.GetSample(f + forward_distance_, spline_sample_.Prev, spline_sample_.Current, spline_sample_.Next, spline_sample_.Last) - sample_position;
        Vector3 rev_spher = SimpleSpline.GetSample(f - forward_distance_, spline_sample_.Prev, spline_sample_.Current, spline_sample_.Next, spline_sample_.Last) - sample_position;
        // Blends the chord to the sample ahead with the reversed chord to the sample behind; the
        // result only builds the up vector, while LookAt below faces along the chord ahead.
        Vector3 sample_forward		= Vector3.Slerp(forw_spher, -rev_spher, 0.5f).normalized;
        Vector3 sample_right		= Vector3.Cross(sample_forward, Vector3.up).normalized;
        Vector3 sample_up			= Vector3.Cross(sample_right, sample_forward).normalized;
        Vector3 old_pos = target_transform_.position;

        // The transform is placed at the position sampled on the previous frame, so its visible
        // position trails the computed sample by one frame.
        target_transform_.position  = last_frame_pos_;
        target_transform_.LookAt(target_transform_.position + forw_spher, sample_up);
        last_frame_pos_ = sample_position;

        float current_distance = spline_sample_.Current.SplineDistance;
        
        // Example: Current at distance 2, Next at 3 and a fraction of 0.5 give 2.5; on a spline 10
        // long that is 0.25. Clamp01 keeps the result within 0..1.
        current_progress_ = Mathf.Clamp01(Mathf.Lerp(current_distance, spline_sample_.Next.SplineDistance, last_section_prec_)/spline_sample_.Current.Spline.spline_distance_);

        if (enable_debug_drawing_)
        {
            drawDebugSample();
        }
    }
    private void drawDebugSample()
    {
        Debug.DrawLine(spline_sample_.Prev.getPos(), spline_sample_.Current.getPos(), Color.red);
        Debug.DrawLine(spline_sample_.Current.getPos(), spline_sample_.Next.getPos(), Color.yellow);
        Debug.DrawLine(spline_sample_.Next.getPos(), spline_sample_.Last.getPos(), Color.green);
    }
    
    /// <summary>
    /// Current's stored distance plus the travelled share of the current segment.
    /// </summary>
    public float GetCurrentDistance()
    {
        return spline_sample_.Current.SplineDistance + spline_sample_.getSampleDistance() * last_section_prec_;
    }

    /// <summary>
    /// Picks an out connection of Last's spline uniformly; with no connections, Random.Range(0, 0)
    /// returns 0.
    /// </summary>
    private void RandomChoices(SimpleSplineFollower follower)
    {
        follower.branch_choice_ = UnityEngine.Random.Range(0, follower.spline_sample_.Last.Spline.NumOutConnections);
    }

    /// <summary>
    /// On activate, the first camera found under new_trigger replaces any current one. On
    /// deactivate, the current camera is switched off only if new_trigger is its direct parent, so
    /// leaving some other trigger keeps it on. follow_cam_, defaulting to Camera.main, is active
    /// exactly when no trigger camera is.
    /// </summary>
    public void UpdateSUPERMEGAAWSOMECAM(GameObject new_trigger, bool activate)
    {
        if (follow_cam_ == null) follow_cam_ = UnityEngine.Camera.main;
        if (activate)
        {
            UnityEngine.Camera cam = new_trigger == null ? null : CustomMonoBehaviour.GetComponentInChildren<UnityEngine.Camera>(new_trigger, false);
            if (cam)
            {
                if(cam_current != null)
                {
                    cam_current.SetActive(false);
                    cam_current = null;
                }
                cam_current = cam.gameObject;
                cam_current.SetActive(true);
            }
        }
        else if (!activate && cam_current && new_trigger == cam_current.transform.parent.gameObject)
        {
            cam_current.SetActive(false);
            cam_current = null;
        }
        follow_cam_.gameObject.SetActive(cam_current == null);
    }

    private void OnTriggerEnter(Collider other)
    {
        StaticDbg.__LOG(" enter "+other.gameObject.name);
        UpdateSUPERMEGAAWSOMECAM(other.gameObject, true);
    }

    private void OnTriggerExit(Collider other)
    {
        StaticDbg.__LOG(" exit "+other.gameObject.name);
        UpdateSUPERMEGAAWSOMECAM(other.gameObject, false);
    }
    Vector3 last_frame_pos_ = Vector3.zero;

    /// <summary>
    /// Restarts from the first point of target_spline_ at a new speed and re-enables Update. All
    /// delegates are cleared afterwards, including RandomChoices registered in Start, so
    /// branch_choice_ stays unchanged until new delegates are added.
    /// </summary>
    public void ResetFollower(float speed)
    {
        setTargetSpline(target_spline_);
        speed_ = speed;
        enabled = true;
        on_branch_delegate_ = null;
        on_cp_delegate_ = null;
        on_finished_delegate_ = null;
    }
}
