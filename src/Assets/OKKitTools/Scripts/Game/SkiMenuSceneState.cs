/*
 * Drives the ski menu. It finds the main menu, about, options and rider setup states among the
 * active children of its ExclusiveChild and moves between them by setting switch_object_. Most
 * moves take two calls that share anim_pending_: the first starts a panel-hide animation with the
 * same method as its completion callback and sets the flag; the second, from that callback,
 * performs the switch and clears the flag. It also starts and stops the intro slide show as the
 * object is enabled and disabled, sends game and tutorial starts to QuavitecMain, and queues medal
 * and achievement popups on message_box_connect_.
 */
using UnityEngine;

public class SkiMenuSceneState : ComponentSingleton<SkiMenuSceneState>
{
    /// <summary>
    /// Can be set in the inspector; otherwise SceneController fills it from the same object during
    /// Awake. The move methods use the field directly.
    /// </summary>
    public ExclusiveChild scene_controller_;

    MainMenuState main_menu_state_;
    AboutQuavitecState about_quavitec_state_;
    OptionsState options_state_;
    RiderSetupState rider_setup_state_;
    public IntroSlideShow intro_slide_show_;
    /// <summary>
    /// Must be false between transitions; it is true only while a hide animation runs for a
    /// requested move.
    /// </summary>
    bool anim_pending_;

    //---------------------------------------------------------------------
    public ExclusiveChild SceneController
    {
        get
        {
            if (!scene_controller_)
            {
                scene_controller_ = GetComponent<ExclusiveChild>();
            }
            return scene_controller_;
        }
    }


    //---------------------------------------------------------------------
    public RiderSetupState RiderSetupState
    {
        get { return rider_setup_state_; }
    }


    //---------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // Only active children are found, so an inactive sub-state leaves its field null.
        main_menu_state_  = SceneController.GetComponentInChildren<MainMenuState>(false);
        about_quavitec_state_= SceneController.GetComponentInChildren<AboutQuavitecState>(false);
        options_state_    = SceneController.GetComponentInChildren<OptionsState>(false);
        rider_setup_state_= SceneController.GetComponentInChildren<RiderSetupState>(false);
    }


    //---------------------------------------------------------------------
    public void OnEnable()
    {
        // Runs each time the menu object is enabled, so the intro starts again on every return to
        // the menu.
        if (intro_slide_show_)
        {
            // Start intro slide show.
            intro_slide_show_.StartIntro();
        }
        else
        {
            Debug.LogWarning("intro_slide_show_ disabled, to enable set intro_slide_show_ in the inspector of SkiMenuSceneState");
        }
    }


    //---------------------------------------------------------------------
    public void OnDisable()
    {
        if (intro_slide_show_)
        {
            intro_slide_show_.StopIntro();
        }
    }


    //---------------------------------------------------------------------
    public void moveToMainMenuState()
    {
        // Only an active rider setup plays its hide animation. From any other state the switch to
        // the main menu happens at once, without touching anim_pending_.
        if (rider_setup_state_.gameObject.activeSelf)
        {
            if (anim_pending_)
            {
                scene_controller_.switch_object_ = main_menu_state_.MyTransform;
            }
            else
            {
                // Trace: anim_pending_ is false, so HidePanels gets this method as its callback
                // and the flag flips to true; the callback re-enters, sees true, switches and
                // flips the flag back to false.
                rider_setup_state_.HidePanels(moveToMainMenuState);
            }
            anim_pending_ = !anim_pending_;
        }
        else
        {
            scene_controller_.switch_object_ = main_menu_state_.MyTransform;
        }
    }


    //---------------------------------------------------------------------
    public void moveToAboutQuavitecState()
    {
        // Same two-pass pattern, with the main menu buttons' hide as the animation. If that
        // callback never arrives, the next move of any kind switches without animating.
        if (anim_pending_)
        {
            scene_controller_.switch_object_ = about_quavitec_state_.MyTransform;
        }
        else
        {
            main_menu_state_.buttons_.HidePanel(false, moveToAboutQuavitecState);
        }
        anim_pending_ = !anim_pending_;
    }


    //---------------------------------------------------------------------
    public void moveToOptionsState()
    {
        if (anim_pending_)
        {
            scene_controller_.switch_object_ = options_state_.MyTransform;
        }
        else
        {
            main_menu_state_.buttons_.HidePanel(false, moveToOptionsState);
        }
        anim_pending_ = !anim_pending_;
    }


    //---------------------------------------------------------------------
    public void moveToRiderSetupState()
    {
        if (anim_pending_)
        {
            scene_controller_.switch_object_ = rider_setup_state_.MyTransform;
        }
        else
        {
            main_menu_state_.buttons_.HidePanel(false, moveToRiderSetupState);
        }
        anim_pending_ = !anim_pending_;
    }


    //---------------------------------------------------------------------
    public void moveToGameScene()
    {
        if (QuavitecMain.Instance != null)
        {
            // force_tutorial_ false marks a normal race, while moveToTutorial sets it true. The
            // message box queue is reset before leaving the menu.
            QuavitecMain.Instance.force_tutorial_ = false;
        }
        rider_setup_state_.message_box_connect_.Reset();
        QuavitecMain.Instance.moveToGameScene();
    }


    //---------------------------------------------------------------------
    public void moveToTutorial()
    {
        if (QuavitecMain.Instance != null)
        {
            QuavitecMain.Instance.force_tutorial_ = true;
        }
        rider_setup_state_.message_box_connect_.Reset();
        QuavitecMain.Instance.moveToGameScene();
    }


    //---------------------------------------------------------------------
    public void moveToWebsite()
    {
        // The address is read from a localization key, not written in the code.
        string url = Localization.Localize("MENU_MAIN_WEB_URL");
        Application.OpenURL(url);
    }


    //---------------------------------------------------------------------
    public void notifyMedal( int rank)
    {
        string image_name     = "gold-1";
        string msg_loca       = "MENU_MEDAL_GOT_GOLD";
        // Rank 1, and any rank other than 2 or 3, keeps the gold image and text.
        if (rank == 2)
        {
            image_name  = "silver-1";
            msg_loca    = "MENU_MEDAL_GOT_SILVER";
        }
        else if (rank == 3)
        {
            image_name  = "bronze-1";
            msg_loca    = "MENU_MEDAL_GOT_BRONZE";
        }
        StaticDbg.__LOG("notifyMedal");
        // Medal popups lock the UI and show a named image.
        rider_setup_state_.message_box_connect_.AddToDelayedQueue(new MessageBoxMessage(){
            MessageTopLoca      = Localization.Localize("MENU_MEDAL_CONGRATS"),
            MessageCenterLoca   = Localization.Localize(msg_loca),
            ButtonCenterLoca    = "ok1",
            LockUI              = true,
            MessageType         = MessageBox.MessageType.Medal,
            ImageName           = image_name,
            ImageTexture        = null
        });
    }


    //---------------------------------------------------------------------
    public void notifyAchivement(AchievementDesc desc)
    {
        StaticDbg.__LOG("notifyAchivement");
        // Achievement popups leave the UI unlocked and show the descriptor's texture instead of a
        // named image.
        rider_setup_state_.message_box_connect_.AddToDelayedQueue(new MessageBoxMessage(){
            MessageTopLoca      = desc.LocedName,
            MessageCenterLoca   = desc.LocedDesc,
            ButtonCenterLoca    = "ok1",
            LockUI              = false,
            MessageType         = MessageBox.MessageType.Achievement,
            ImageName           = string.Empty,
            ImageTexture        = desc.big_img_
        });
    }


    //---------------------------------------------------------------------
    public void showConnectionMesage()
    {
        rider_setup_state_.ShowConnectMessage();
    }
}
