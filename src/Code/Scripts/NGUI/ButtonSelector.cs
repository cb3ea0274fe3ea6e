/*
 * Recolours a button's label and sprite for the selected or pressed state. The label's starting
 * colour, or a fixed blue when there is no label, is the highlight colour. When selected or
 * pressed, the label turns white and the sprite takes the highlight; otherwise the two are
 * reversed.
 */
using UnityEngine;

public class ButtonSelector : MonoBehaviour
{
  private UILabel lbl_;
  public UISprite sprite_;
  private Color selected_color_;
  private float old_alpha_;

  void Awake()
  {
    lbl_ = GetComponentInChildren<UILabel>();
    if(sprite_ == null)
    {
      sprite_ = GetComponentInChildren<UISprite>();
    }
    // Captured in Awake, before any recolouring, so the original label colour is kept.
    selected_color_ = (lbl_ != null) ? lbl_.color : new Color(1f / 255f, 170.0f / 255f, 225.0f / 255f);
    if(sprite_ != null)
    {
      old_alpha_ = sprite_.alpha;
    }
  }

  public void SetSelected(bool flag)
  {
    if(lbl_ != null)
    {
      lbl_.color = flag ? Color.white : selected_color_;
    }

    if (sprite_ != null)
    {
      sprite_.color = flag ? selected_color_ : Color.white;
    }
  }

  public virtual void OnPress(bool isPressed)
  {
    if (lbl_ != null)
    {
      lbl_.color = isPressed ? Color.white : selected_color_;
    }

    if (sprite_ != null)
    {
      sprite_.color = isPressed ? selected_color_ : Color.white;
    }
  }

}
