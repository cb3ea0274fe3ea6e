/*
 * Shows the main menu. On the first enable it waits one second, then shows the nation picker if no
 * nation is saved, or the menu buttons if one is; later enables show the buttons at once. Each
 * enable also restores music and effect volumes from preferences, clamped to 0..1 with a default
 * of 1.
 */
using UnityEngine;

public class MainMenuState : CustomMonoBehaviour
{
    public PositionTweenedObject nation_picker_ = null;
    public PositionTweenedObject buttons_ = null;

    private float time_ = 0;
    private bool show_menu_ = false;
    private bool first_time_ = true;

    void OnEnable()
    {
        if( first_time_ )
        {
            time_ = Time.time;
            show_menu_ = true;
        }
        else
        {
            showUI(false);
        }

        if( ComponentSingleton<JukeboxPlayer>.Instance != null )
            ComponentSingleton<JukeboxPlayer>.Instance.setMusicVolume( Mathf.Clamp01( PlayerPrefs.GetFloat( "music_slider_", 1f ) ) );

        if( ComponentSingleton<SoundTools>.Instance != null )
            ComponentSingleton<SoundTools>.Instance.setSoundVolume( Mathf.Clamp01( PlayerPrefs.GetFloat( "fx_slider_", 1f ) ) );
    }

    void OnDisable()
    {
        // If the object is disabled before the delay ends, first_time_ stays true, so the next
        // enable starts the one-second wait again.
        show_menu_ = false;
    }

    void Update()
    {
        if( Time.time - time_ >= 1.0f && show_menu_ )
        {
            show_menu_ = false;
            first_time_ = false;
            showUI();
        }
    }

    private void showUI(bool show_nationpicker = true)
    {
        if( show_nationpicker && !PlayerPrefs.HasKey( "PickedNation" ) )
            nation_picker_.ShowPanel();
        else {
            // A saved nation is pushed into the leaderboard's selected country before the buttons
            // appear.
            if( PlayerPrefs.HasKey("PickedNation") && ComponentSingleton<Leaderboard>.Instance )
                ComponentSingleton<Leaderboard>.Instance.SelectedCountryId = PlayerPrefs.GetString("PickedNation");
            buttons_.ShowPanel();
        }
    }

    void onNationPicked(GameObject obj)
    {
        PlayerPrefs.SetString( "PickedNation", ComponentSingleton<Leaderboard>.Instance.SelectedCountryId );
        // The choice is stored and further selection is locked; the buttons appear from the hide
        // callback.
        ComponentSingleton<Leaderboard>.Instance.BlockCountrySelection = true;
        nation_picker_.HidePanel( false, onNationPickerHidden );
    }

    void onNationPickerHidden()
    {
        buttons_.ShowPanel();
    }
}
