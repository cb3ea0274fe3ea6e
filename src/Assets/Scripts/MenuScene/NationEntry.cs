/*
 * A nation row: Init sets the name and flag and keeps the label's colour, and Highlight swaps that
 * colour and white between the background and the label.
 */
using UnityEngine;

public class NationEntry : MonoBehaviour
{
    public UISprite flag_ = null;
    public UISprite bg_ = null;
    public UILabel label_ = null;

    private Color default_color_;

    public void Init(string nation, string flag)
    {
        label_.text = nation;
        flag_.spriteName = flag;

        default_color_ = label_ != null ? label_.color : new Color(1.0f / 255.0f, 170.0f / 255.0f, 225.0f / 255.0f);
    }

    public void Highlight(bool flag)
    {
        bg_.color = flag ? default_color_ : Color.white;
        label_.color = flag ? Color.white : default_color_;
    }
}
