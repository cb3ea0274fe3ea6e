// Stand-in for NGUI's widgets: UIWidget, UILabel, UISprite, UITexture, UIFont, UIPanel, UIRoot, UISlider, UIDraggablePanel (plug-in not available here).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont font = new UIFont();
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

// No glyphs here: sizes are estimated in line heights (the label's scale turns them into pixels).
public class UIFont
{
    public enum SymbolStyle { None }

    const float char_width_ = 0.5f;

    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }
        return new Vector2(longest * char_width_, lines.Length);
    }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public Vector4 clipRange;
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();
    public int manualHeight = 720;

    /// <summary>
    /// In this stub this is always manualHeight, unlike NGUI, where it depends on the root's
    /// scaling style.
    /// </summary>
    public int activeHeight { get { return manualHeight; } }

    protected void OnEnable() { list.Add(this); }
    protected void OnDisable() { list.Remove(this); }
}

public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    float value_ = 1f;

    // Setting a new value sends functionName(float value) to the eventReceiver.
    public float sliderValue
    {
        get { return value_; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == value_)
            {
                return;
            }
            value_ = v;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public Vector3 currentMomentum = Vector3.zero;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
}
