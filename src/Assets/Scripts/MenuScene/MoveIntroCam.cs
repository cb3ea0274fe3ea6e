/*
 * Moves its transform at a constant velocity for play_time_ seconds, then returns it to the
 * position recorded by startMove and notifies on_move_camera_finished_ listeners.
 */
using UnityEngine;

public class MoveIntroCam : CustomMonoBehaviour
{
    private Vector3 starting_position_;
    private bool active_translation_ = false;
    private float current_play_time_ = 0f;

    public Vector3 vel_ = Vector3.zero;
    public float play_time_ = 0f;

    public DelegateWrap<MoveIntroCam> on_move_camera_finished_ = new DelegateWrap<MoveIntroCam>();

    public void Update()
    {
        if( active_translation_ )
        {
            MyTransform.position += vel_ * Time.deltaTime;
            current_play_time_ += Time.deltaTime;
            if( current_play_time_ >= play_time_ )
            {
                // Stopping before invoking means a listener sees the restored position and can
                // call startMove again from there.
                stopMove();
                on_move_camera_finished_.Invoke( this );
            }
        }
    }

    public void startMove()
    {
        current_play_time_ = 0f;
        active_translation_ = true;
        starting_position_ = MyTransform.position;
    }

    public void stopMove()
    {
        active_translation_ = false;
        MyTransform.position = starting_position_;
    }
}
