/*
 * Builds a scrolling list of countries from the leaderboard's country map and lets the player pick
 * one. Start sorts the countries by display name and clones the first element of nation_prefab_
 * once per country, stacking the clones 46 units apart. It then highlights the leaderboard's
 * current country and slides button_ out beside that row. Update hides the button and the
 * highlight as soon as the panel is dragged. onNationPicked moves the highlight, stores the choice
 * on the leaderboard and shows the button again at the picked row's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NationPicker : MonoBehaviour
{
    public UIDraggablePanel panel_;
    public NationEntry[] nation_prefab_;
    public PositionTweenedObject button_;

    private NationEntry selected_entry_;
    private bool button_active_;

    // Use this for initialization
    void Start()
    {
        StaticDbg.__LOG("creating nation picker");
        button_active_ = false;
        var leaderboard = ComponentSingleton<Leaderboard>.Instance;
        Dictionary<string, CountryData> countryList = leaderboard.CountryDataMap;
        List<KeyValuePair<string, CountryData>> list = new List<KeyValuePair<string, CountryData>>();
        foreach (var pair in countryList)
        {
            list.Add(pair);
        }
        // Sorting a copy by CountryName orders the rows alphabetically by display name rather than
        // by dictionary order.
        list.Sort(delegate(KeyValuePair<string, CountryData> firstPair,
                        KeyValuePair<string, CountryData> nextPair)
        {
            return firstPair.Value.CountryName.CompareTo(nextPair.Value.CountryName);
        }
        );

        string selected = leaderboard.SelectedCountryId;
        // Element 0 keeps its inspector-assigned row, which is the template for every clone and
        // must be set; the other slots start null and are filled below.
        System.Array.Resize(ref nation_prefab_, countryList.Count);
        int selected_id = -1;
        var container = nation_prefab_[0].transform.parent;
        for (int i=0; i<list.Count; i++)
        {
            var pair = list[i];
            if (i != 0)
            {
                nation_prefab_[i] = Instantiate(nation_prefab_[0]) as NationEntry;
                Transform t = nation_prefab_[i].transform;
                t.parent = container;
                // Clones share row 0's parent and are spaced 46 units down, e.g. i = 3 gives y =
                // -138.
                t.localPosition = new Vector3(0, -i * 46, 0);
                t.localScale = Vector3.one;
            }
            // The object name is the country key, which onNationPicked later passes to the
            // leaderboard.
            nation_prefab_[i].name = pair.Key;
            nation_prefab_[i].Init(pair.Value.CountryName, pair.Key);

            if (pair.Key == selected)
            {
                selected_id = i;
                selected_entry_ = nation_prefab_[i];
                selected_entry_.Highlight(true);
                button_active_ = true;
                float height = selected_entry_.transform.localPosition.y;
                // The button tweens horizontally between x 200 and x 530 at the selected row's y,
                // so it lines up with that row.
                button_.OverrideTweenPositions(new Vector3(200, height, 0), new Vector3(530, height, 0));
                button_.ShowPanel();
            }
        }

        // Pre-scrolls only when the selected row is past index 6; e.g. selected_id 10 moves the
        // panel to y 200 + 46*5 = 430 and the clip centre to -230 - 230 = -460, so the clip shifts
        // opposite to the panel.
        if (selected_id > 6 && selected_entry_ != null)
        {
            panel_.transform.localPosition = new Vector3(panel_.transform.localPosition.x, 200 + 46 * (selected_id - 5), 0);

            Vector4 clipRange = panel_.panel.clipRange;
            clipRange.y = -230 - 46 * (selected_id - 5);
            panel_.panel.clipRange = clipRange;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (button_active_)
        {
            // Any drag momentum un-highlights the row and hides the button, because the button was
            // placed at a fixed row height.
            if (panel_.currentMomentum.magnitude > 0.0f)
            {
                if (selected_entry_ != null)
                {
                    selected_entry_.Highlight(false);
                }
                button_.HidePanel(false, null);
            }
        }
    }

    /// <summary>
    /// Receives the tapped row's GameObject; its name is the country key set in Start. ClearPanel
    /// runs before the new tween positions are set and the button is shown again.
    /// </summary>
    private void onNationPicked(GameObject obj)
    {
        button_active_ = true;
        button_.ClearPanel();
        if (selected_entry_ != null)
        {
            selected_entry_.Highlight(false);
        }
        selected_entry_ = obj.GetComponent<NationEntry>();
        if (selected_entry_ != null)
        {
            selected_entry_.Highlight(true);
        }

        ComponentSingleton<Leaderboard>.Instance.SetCountry(obj.name);
        float height = obj.transform.localPosition.y;
        button_.OverrideTweenPositions(new Vector3(200, height, 0), new Vector3(530, height, 0));
        button_.ShowPanel();
    }
}
