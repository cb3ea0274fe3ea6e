/*
 * Places a UI element over a world object. The target's position is projected to viewport space
 * with the world camera, converted back into world space with the UI camera, shifted by offset_
 * and flattened to z = 0. Nothing in this class repositions it every frame: SetTarget repositions
 * once, and Update is empty.
 */
using UnityEngine;


public class AttachedUIObject : MonoBehaviour
{
  public GameObject target_;
  public Vector2 offset_;
  public Camera world_cam_;
  public Camera ui_cam_;
  public bool update_ = true;


  protected virtual void Awake()
  {
    if (ui_cam_ == null)
    {
      // With no UI camera assigned, the camera that renders this object's layer is used.
      ui_cam_ = NGUITools.FindCameraForLayer(gameObject.layer);
    }
  }

  public void Show()
  {
    NGUITools.SetActive(gameObject, true);
  }

  public void Hide()
  {
    NGUITools.SetActive(gameObject, false);
  }

  protected virtual void Update()
  {
  }

  public void Init(Camera world_cam, GameObject target)
  {
    SetCamera(world_cam);
    SetTarget(target);
  }

  public void SetCamera(Camera world_cam)
  {
    world_cam_ = world_cam;
  }

  public void SetTarget(GameObject target)
  {
    target_ = target;
    UpdatePosition();
  }

  public void UpdatePosition()
  {

    // Skips silently until the target and both cameras are set, or while update_ is off.
    if (!update_ || target_ == null || world_cam_ == null || ui_cam_ == null) return;

    var wcam_pos = world_cam_.WorldToViewportPoint(target_.transform.position);

    var pos = ui_cam_.ViewportToWorldPoint(wcam_pos);
    pos.x += offset_.x;
    pos.y += offset_.y;
    pos.z = 0.0f;
    transform.position = pos;
  }



}
