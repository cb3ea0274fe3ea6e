/*
 * Cycles the race camera through a list of starting poses for an intro. StartIntro disables the
 * ski controller's camera script and attaches its target camera to the current pose, whose
 * MoveIntroCam drifts along the pose's right axis. Each finished move advances to the next pose,
 * wrapping to the first. The cycle continues only while that camera script stays disabled, so
 * StopIntro ends it once the current move finishes.
 */
using UnityEngine;

public class IntroSlideShow : CustomMonoBehaviour
{
    public Transform[] cam_starting_poses_ = null;

    private int current_itteration_ = 0;
    private float duration_ = 3f;
    private float speed_ = 1f;

    private int getNumTrans() { return cam_starting_poses_ == null ? 0 : cam_starting_poses_.Length; }

    public void StartIntro()
    {
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.enabled = false;
        setCam( ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.getTargetCam(), current_itteration_ );
    }

    public void StopIntro()
    {
        if( ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_ != null )
            ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.enabled = true;
    }

    private void setCam(Camera cam_object, int transform_index)
    {
        if( getNumTrans() <= 0 )
            return;

        // Parenting with zero local position and rotation makes the camera take the pose's view
        // and move with it.
        Transform cam_trans = cam_starting_poses_[ArrayUtil.clampLength( transform_index,cam_starting_poses_.Length)];
        if( cam_object )
        {
            cam_object.transform.parent = cam_trans;
            cam_object.transform.localRotation = Quaternion.identity;
            cam_object.transform.localPosition = Vector3.zero;
        }

        cam_trans.gameObject.SetActive( true );
        MoveIntroCam mover = CustomMonoBehaviour.GetComponent<MoveIntroCam>( cam_trans.gameObject, true );
        mover.on_move_camera_finished_.addDelegate( this.OnCamFinished );
        // With speed_ 1 and duration_ 3 the pose travels 3 units before MoveIntroCam puts it back.
        mover.vel_ = mover.MyTransform.right * speed_;
        mover.play_time_ = duration_;
        mover.startMove();
    }

    private void OnCamFinished( MoveIntroCam finished_cam_ )
    {
        // Unsubscribing here keeps a pose that is reused from calling this handler more than once
        // per move.
        finished_cam_.on_move_camera_finished_.removeDelegate( this.OnCamFinished );

        ++current_itteration_;
        if( getNumTrans() <= current_itteration_ )
            current_itteration_ = 0;

        if( !ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.enabled )
            setCam( ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.getTargetCam(), current_itteration_ );
    }
}
