/*
 * Drives an about screen: enabling it slides its panel in and hides apps_obj_ when the Platform
 * singleton reports supports_gamecircle_. Its handlers open external pages, and leaving slides the
 * panel out before the main menu returns.
 */
using UnityEngine;

public class AboutQuavitecState : CustomMonoBehaviour
{
    public PositionTweenedObject moving_panel_ = null;
    public GameObject apps_obj_ = null;

    void OnEnable()
    {
        moving_panel_.ShowPanel();

        if( ComponentSingleton<Platform>.Instance.supports_gamecircle_ )
            NGUITools.SetActive( apps_obj_, false );
    }

    void Update()
    {
        if( Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) )
        {
            onLeaveState();
            return;
        }
    }

    void onVisitWebPage()
    {
        Application.OpenURL( "http://games-portal.example" );
    }

    void onHubSelected()
    {
        string address = "http://bit.ly/Hm2TGv";
        address = "http://bit.ly/Hr95MK";
        Application.OpenURL( address );
    }

    void onGuideSelected()
    {
        Application.OpenURL( "http://www.games-portal.example/en/mobile-applications" );
    }

    void onLeaveState()
    {
        // The switch to the main menu is handed to HidePanel as its callback rather than called
        // here.
        moving_panel_.HidePanel( false, ComponentSingleton<SkiMenuSceneState>.Instance.moveToMainMenuState );
    }
}
