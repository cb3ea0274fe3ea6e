/*
 * Slides a panel with its TweenPosition between from_ (hidden) and to_ (shown). active_ holds the
 * panel's logical state and turns repeated show or hide calls into no-ops. InitTween caches the
 * tween, its original endpoints and its delay, and hooks OnTweenFinished. That handler deactivates
 * the object once a hide ends (when deactivate_on_finish_ is set), then runs the callback stored
 * by the last show, hide or move.
 */
using UnityEngine;


[RequireComponent(typeof(TweenPosition))]
public class PositionTweenedObject : MonoBehaviour
{

  public bool deactivate_on_finish_ = true;

  private TweenPosition tween_;
  private bool active_ = false;
  protected float delay_;

  protected Vector3 from_;
  protected Vector3 to_;

  private System.Action callback_;

  public TweenPosition Tween
  {
    get
    {
      InitTween();
      return tween_;
    }
  }

  public bool Active
  {
    get { return active_; }
  }

  public bool AnimationActive()
  {
    return tween_ != null && tween_.enabled;
  }

  public void OverrideTweenPositions(Vector3 from, Vector3 to)
  {
    InitTween();
    tween_.from = from;
    tween_.to = to;

    from_ = from;
    to_ = to;
  }
  public void OverrideTweenFrom(Vector3 from)
  {
    InitTween();
    tween_.from = from;

    from_ = from;
  }
  public void OverrideTweenTo(Vector3 to)
  {
    InitTween();
    tween_.to = to;

    to_ = to;
  }

  void Awake()
  {
    InitTween();
  }

  protected void InitTween()
  {

    // The first call caches the tween and hooks the callback, and later calls return at once. The
    // endpoints captured here become the show and hide positions.
    if (tween_ != null)
    {
      return;
    }

    tween_ = GetComponent<TweenPosition>();
    tween_.onFinished = OnTweenFinished;

    from_ = tween_.from;
    to_ = tween_.to;

    delay_ = tween_.delay;
  }

  private void OnTweenFinished(UITweener tween)
  {
    if(tween != tween_)
    {
      return;
    }

    // active_ is already false after HidePanel or MovePanelTo, so only those moves deactivate the
    // panel at the end.
    if(deactivate_on_finish_ && !active_)
    {
      NGUITools.SetActive(gameObject, false);
    }

    if (callback_ != null)
    {
      callback_();
    }
  }

  public void ShowPanel(System.Action callback = null)
  {
    if(active_)
    {
      return;
    }

    InitTween();
    callback_ = callback;

    if (!gameObject.activeSelf)
      NGUITools.SetActive(gameObject, true);

    active_ = true;


    movePanel(from_, to_, delay_);
    
  }

  public void HidePanel(bool with_delay, System.Action callback)
  {
    if (!active_)
    {
      return;
    }

    callback_ = callback;
    if (!gameObject.activeSelf)
      NGUITools.SetActive(gameObject, true);

    active_ = false;
    

    // Plays the show motion reversed. The delay is applied only when asked for.
    movePanel(to_, from_, with_delay? delay_ : 0);
    
  }

  public void MovePanelTo(Vector3 dest, float delay, System.Action callback)
  {
    if (!active_)
    {
      return;
    }

    callback_ = callback;
    if (!gameObject.activeSelf)
      NGUITools.SetActive(gameObject, true);

    // A move counts as leaving the shown state, so the finish handler may deactivate the panel
    // afterwards.
    active_ = false;

    movePanel(transform.localPosition, dest, delay);

  }

  private void movePanel(Vector3 from, Vector3 to, float delay)
  {
    InitTween();
    tween_.delay = delay;
    tween_.from = from;
    tween_.to = to;
    // Reset and Play(true) restart the tween forwards from the new from, even if it was mid-play.
    tween_.Reset();
    tween_.Play(true);
  }

  public void ShowPanelInstantly()
  {
    if (active_)
    {
      return;
    }

    callback_ = null;

    if (!gameObject.activeSelf)
      NGUITools.SetActive(gameObject, true);

    active_ = true;
 
    if(tween_ != null)
    {
      // Stopping the tween keeps a running animation from overwriting the position set next.
      tween_.enabled = false;
    }
    transform.localPosition = to_;
  }

  public void SetPanel(Vector3 position)
  {
    if (!gameObject.activeSelf)
      NGUITools.SetActive(gameObject, true);

    active_ = true;

    if (tween_ != null)
    {
      tween_.enabled = false;
    }
    transform.localPosition = position;
  }

  public void ClearPanel()
  {
    active_ = false;
    callback_ = null;
    NGUITools.SetActive(gameObject, false);
  }

}
