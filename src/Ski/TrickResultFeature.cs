/*
 * Shows one line of a trick result: a localised caption picked by feature_type_, and a value
 * rounded to an integer. Mathf.RoundToInt sends halves to the even neighbour, so 2.5 shows as 2
 * and 3.5 as 4.
 */
using UnityEngine;

public class TrickResultFeature : PositionTweenedObject
{
    public UILabel label_caption_;
    public UILabel label_value_;
    public FeatureType feature_type_;

    public enum FeatureType
    {
        Difficulty = 0,
        Execution,
        Variation
    }

    public void Awake()
    {
        switch (feature_type_)
        {
            case FeatureType.Difficulty:
                label_caption_.text = Localization.instance.Get("MENU_RESULT_DIFFICULTY");
                break;
            case FeatureType.Execution:
                label_caption_.text = Localization.instance.Get("MENU_RESULT_EXECUTION");
                break;
            case FeatureType.Variation:
                label_caption_.text = Localization.instance.Get("MENU_RESULT_VARIATION");
                break;
        }
    }

    public void SetValue(float value)
    {
        label_value_.text = Mathf.RoundToInt(value).ToString();
    }
}
