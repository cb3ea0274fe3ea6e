/*
 * Rewards tab showing a grid of achievement entries built from QuavitecMain's achievement list,
 * with a detail view for a tapped achievement. On enable it destroys the old clones, rebuilds the
 * grid and lays out the UI. While msgbox_ still holds reward messages, the backgrounds and both
 * state objects stay hidden. Update then reveals them and slides the movers in once those messages
 * are gone. states_[1] is shown after title_, desc_ and image_ are filled for the tapped entry,
 * and states_[0] is shown otherwise.
 */
using System;
using UnityEngine;

public class ProgressRewardsState : CustomMonoBehaviour
{
    public AchievementEntry[] achievement_entries_;
    public GameObject[] states_;
    public UILabel title_;
    public UILabel desc_;
    public UITexture image_;
    public GameObject shared_bg_;
    public GameObject reward_bg_;
    public PositionTweenedObject[] mover_;
    public MessageBox msgbox_;

    /// <summary>
    /// True while reward messages were still queued at the last check; Update polls msgbox_ until
    /// none remain.
    /// </summary>
    private bool rewards_pending_ = false;

    public void Awake()
    {
    }

    public void OnEnable()
    {
        rewards_pending_ = msgbox_.HasRewardMessages();
        setupUI();
        ClearTable();
        CreateEntries();
    }

    private void Update()
    {
        if (!rewards_pending_)
            return;

        if (!msgbox_.HasRewardMessages())
        {
            rewards_pending_ = false;
            setupUI();
        }    
    }

    void ClearTable()
    {
        // Entry 0 is the template and is kept; every clone is destroyed and its slot nulled so
        // CreateEntries starts from the template alone.
        for (int i=1; i<achievement_entries_.Length;++i)
        {
            if ( achievement_entries_[i] != null )
                GameObject.Destroy(achievement_entries_[i].gameObject);
            achievement_entries_[i] = null;
        }
    }

    void CreateEntries()
    {
        if (ComponentSingleton<QuavitecMain>.Instance == null)
        {
            return;
        }
        var a_descs = ComponentSingleton<QuavitecMain>.Instance.achivements_;
        // Resizing to the achievement count keeps the template at index 0 and leaves the other
        // slots for new clones.
        if (achievement_entries_.Length != a_descs.Length)
        {
            Array.Resize(ref achievement_entries_, a_descs.Length);
        }
        var container = achievement_entries_[0].transform.parent;
        for (int i=0; i<a_descs.Length;++i )
        {
            if (i > 0)
            {
                AchievementEntry entry = Instantiate(achievement_entries_[0]) as AchievementEntry;
                Transform entry_root = entry.transform;
                entry_root.parent = container;
                entry_root.localScale = Vector3.one;
                // Four columns 162 units apart, e.g. i = 5 gives column 1, row 1, at (162, -162).
                int x = i % 4;
                int y = i / 4;
                entry.transform.localPosition = new Vector3(x * 162, -y * 162, 0);
                entry.gameObject.SetActive(true);
                achievement_entries_[i] = entry;
            }
            // The "ach_" plus index name is how onAchievementSelected finds the achievement again.
            achievement_entries_[i].name = "ach_" + i;
            achievement_entries_[i].AchievementDesc = a_descs[i];
            achievement_entries_[i].ApplyActiveState();
        }
    }

    void onAchievementSelected(GameObject selected_obj)
    {
        // Taps are ignored while a message box is up.
        if (msgbox_.IsVisible)
            return;
        
        string a = selected_obj.name;
        // Takes the number after the first underscore, e.g. "ach_7" gives 7; the check below
        // returns early for ids past the current list.
        int id = Convert.ToInt32(a.Substring(a.IndexOf("_") + 1));

        var a_descs = ComponentSingleton<QuavitecMain>.Instance.achivements_;
        if (id >= a_descs.Length)
        {
            return;
        }

        title_.text = a_descs[id].LocedName;
        desc_.text = a_descs[id].LocedDesc;
        image_.mainTexture = a_descs[id].big_img_;
        NGUITools.SetActive(states_[0], false);
        NGUITools.SetActive(states_[1], true);
    }

    void onAchivementClosed()
    {
        NGUITools.SetActive(states_[0], true);
        NGUITools.SetActive(states_[1], false);
    }

    private void setupUI()
    {
        StaticDbg.__LOG("setupUI" + rewards_pending_);
        // in case this is opened for the second time
        for (int i = 0; i < mover_.Length; ++i)
        {
            mover_[i].ClearPanel();
        }

        // Pending reward messages keep the backgrounds and both views hidden and the movers
        // cleared until Update calls this again.
        if (rewards_pending_)
        {

            NGUITools.SetActive(shared_bg_, false);
            NGUITools.SetActive(reward_bg_, false);
            NGUITools.SetActive(states_[0], false);
            NGUITools.SetActive(states_[1], false);

        }
        else
        {
            NGUITools.SetActive(shared_bg_, true);
            NGUITools.SetActive(reward_bg_, true);
            for (int i = 0; i < mover_.Length; ++i)
            {
                mover_[i].ShowPanel();
            }
            NGUITools.SetActive(states_[0], true);
            NGUITools.SetActive(states_[1], false);
        }
    }

}
