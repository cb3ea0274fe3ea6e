/*
 * A UI element that can be placed under a screen position, faded and scaled with its own tweens,
 * and put back where it started. init caches the transform, its parent, the start position and a
 * screen-to-UI scale factor. It runs from Awake, or earlier from ResetPosition if that is called
 * first.
 */
using UnityEngine;

public class InputButton : MonoBehaviour
{
    public TweenAlpha alpha_tween_ = null;
    public TweenScale scale_tween_ = null;

    public UISprite sprite_ = null;
    public UISprite bg_ = null;

    private Transform t_ = null;
    private Transform parent_t_ = null;
    private Vector3 original_position_ = new Vector2(0, 0);
    private float scalefactor_;

    void Awake()
    {
        if( t_ == null )
        {
            init();
        }
    }

    public void Fade(float from, float to, bool reset_pos)
    {
        if( alpha_tween_ == null )
            return;

        alpha_tween_.from = from;
        alpha_tween_.to = to;

        // With reset_pos, the finished fade snaps the element back to its start and fades it in
        // again. FadeToOrigin calls Fade with false, so that second fade ends without a callback
        // and does not loop.
        if( reset_pos )
            alpha_tween_.onFinished = this.FadeToOrigin;
        else
            alpha_tween_.onFinished = null;

        alpha_tween_.Reset();
        alpha_tween_.Play( true );
    }

    public void Scale(Vector3 from, Vector3 to)
    {
        if( scale_tween_ == null )
            return;

        scale_tween_.from = from;
        scale_tween_.to = to;

        scale_tween_.Reset();
        scale_tween_.Play( true );
    }

    public void SetPosition(Vector2 pos)
    {
        // Example: activeHeight 720 on a 1440-pixel screen gives scalefactor_ 0.5. A touch 40 px
        // right of centre then gives x = parent.x - 20, so the local x is 20 minus the parent's x,
        // which places the element under the touch in parent space.
        float x = parent_t_.localPosition.x - (pos.x - Screen.width/2 ) * scalefactor_;
        float y = parent_t_.localPosition.y - (pos.y - Screen.height/2) * scalefactor_;
        t_.localPosition = new Vector3( -x, -y, 1f);
    }

    public void ResetPosition()
    {
        if( t_ == null )
        {
            init();
        }
        t_.localPosition = original_position_;
    }

    public void FadeToOrigin(UITweener tweener)
    {
        if( tweener != alpha_tween_ )
            return;
        t_.localPosition = original_position_;
        Fade( 0, 1, false );
    }

    private void init()
    {
        alpha_tween_ = GetComponent<TweenAlpha>();
        scale_tween_ = GetComponent<TweenScale>();

        t_ = transform;
        parent_t_ = t_.parent;
        original_position_ = t_.localPosition;

        scalefactor_ = UIRoot.list.Count >= 1 ? (float)UIRoot.list[0].activeHeight / Screen.height : 1f;
    }
}
