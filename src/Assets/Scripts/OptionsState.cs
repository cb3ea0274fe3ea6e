/*
 * Options screen that loads the music and effects volumes from PlayerPrefs into two sliders on
 * enable and applies slider moves live. It writes the final values back when the screen is
 * disabled. On Android, Escape slides the panel out and then returns to the main menu.
 */
using UnityEngine;

public class OptionsState : CustomMonoBehaviour
{

  
    public UISlider music_slider_;
    public UISlider fx_slider_;
    public PositionTweenedObject moving_panel_;

    void OnEnable()
    {
        // Values that were never saved default to 1, and every value is clamped to 0..1 before it
        // reaches a slider.
        music_slider_.sliderValue = Mathf.Clamp01(PlayerPrefs.GetFloat("music_slider_", 1.0f));
        fx_slider_.sliderValue = Mathf.Clamp01(PlayerPrefs.GetFloat("fx_slider_", 1.0f));

        moving_panel_.ShowPanel();
    }

    void OnDisable()
    {
        if (ComponentSingleton<JukeboxPlayer>.Instance != null)
        {
            ComponentSingleton<JukeboxPlayer>.Instance.setMusicVolume(Mathf.Clamp01(music_slider_.sliderValue));
            // The saved value is read back from the player after it is set, so the stored number
            // is whatever the player actually kept.
            PlayerPrefs.SetFloat("music_slider_", ComponentSingleton<JukeboxPlayer>.Instance.music_volume_);
        }
        if (ComponentSingleton<SoundTools>.Instance != null)
        {
            ComponentSingleton<SoundTools>.Instance.setSoundVolume(Mathf.Clamp01(fx_slider_.sliderValue));
            PlayerPrefs.SetFloat("fx_slider_", ComponentSingleton<SoundTools>.Instance.getSoundVolume());
        }

        StaticDbg.__LOG("a");
        // Writes both keys to disk right away instead of waiting for a later save.
        PlayerPrefs.Save();
    }


    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                onLeaveState();
                return;
            }
        }

    }

    private void onLeaveState()
    {
        // The main-menu switch is passed as the hide callback, so it runs only after the panel's
        // exit tween.
        moving_panel_.HidePanel(false, ComponentSingleton<SkiMenuSceneState>.Instance.moveToMainMenuState);
    }

    void OnMusicSliderChange(float val)
    {
        StaticDbg.__LOG("OnMusicSliderChange " + val);
        // Applies the change while dragging; OnDisable sets the same value again before saving it.
        ComponentSingleton<JukeboxPlayer>.Instance.setMusicVolume(Mathf.Clamp01(val));
    }

    void OnSFXSliderChange(float val)
    {
        StaticDbg.__LOG("OnSFXSliderChange " + val);
        ComponentSingleton<SoundTools>.Instance.setSoundVolume(Mathf.Clamp01(val)); 
    }
}
