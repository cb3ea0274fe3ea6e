/*
 * Progress screen hosting three sub-screens, rewards, ranking and medals, which are found among
 * its children in Awake. A tab switch sets the ExclusiveChild controller's switch_object_ to the
 * chosen child's transform and selects the matching button (0 rewards, 1 ranking, 2 medals). On
 * enable it opens rewards, prompts the player to connect when the leaderboard is not logged in,
 * and shows the tutorial button only once the tutorial is complete. Tab switches are ignored while
 * the connect prompt is visible.
 */
using System;
using OpenKit;
using UnityEngine;

public class RiderSetupState : CustomMonoBehaviour
{
    private ExclusiveChild scene_controller_;
    public MessageBox message_box_connect_;
    private ProgressRewardsState progress_rewards_state_;
    private ProgressRankingState progress_ranking_state_;
    private ProgressMedalsState progress_medals_state_;
    public ButtonSelector[] buttons_;
    public PositionTweenedObject[] mover_;
    private bool anim_pending_ = false;
    public GameObject tutorial_bt_;

    public ExclusiveChild SceneController
    {
        get
        {
            // Fetched on first access; Awake reads it through this property, which also fills the
            // scene_controller_ field that the move methods use directly, so Awake must run before
            // them.
            if (!scene_controller_)
            {
                scene_controller_ = GetComponent<ExclusiveChild>();
            }

            return scene_controller_;
        }
    }

    public void Awake()
    {
        // With false, components on inactive child objects are not found.
        progress_rewards_state_ = SceneController.GetComponentInChildren<ProgressRewardsState>(false);
        progress_ranking_state_ = SceneController.GetComponentInChildren<ProgressRankingState>(false);
        progress_medals_state_ = SceneController.GetComponentInChildren<ProgressMedalsState>(false);
        message_box_connect_.gameObject.SetActive(false);
        for (int i = 0; i < buttons_.Length; ++i)
        {
            buttons_[i].SetSelected(i == 0);
        }
    }

    public void OnEnable()
    {
        StaticDbg.__LOG("RiderSetupState - IsLoggedIn = " + ComponentSingleton<Leaderboard>.Instance.IsLoggedIn);
        message_box_connect_.ShowDelayedQueue();
        if (!ComponentSingleton<Leaderboard>.Instance.IsLoggedIn)
        {
            ShowConnectMessage();
        }

        // Rewards is selected on every enable, after the connect prompt has been raised, so the
        // visibility check inside can block the switch.
        moveToProgressRewards();

        if (tutorial_bt_ != null)
        {
            // The tutorial button appears only when the "tutorial_complete" key exists.
            NGUITools.SetActive(tutorial_bt_, PlayerPrefs.HasKey("tutorial_complete"));
        }
    }

    public void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ComponentSingleton<SkiMenuSceneState>.Instance.moveToMainMenuState();
                return;
            }
        }

    }

    public void moveToProgressRewards()
    {
        // Switching is blocked while the connect prompt is open, so the buttons and the shown
        // child stay as they are.
        if (message_box_connect_.IsVisible) return;
        for (int i = 0; i < buttons_.Length; ++i)
        {
            buttons_[i].SetSelected(i == 0);
        }

        scene_controller_.switch_object_ = progress_rewards_state_.MyTransform;
    }

    public void moveToProgressRanking()
    {
        if (message_box_connect_.IsVisible) return;
        for (int i = 0; i < buttons_.Length; ++i)
        {
            buttons_[i].SetSelected(i == 1);
        }
        
        scene_controller_.switch_object_ = progress_ranking_state_.MyTransform;
    }

    public void moveToProgressMedals()
    {
        if (message_box_connect_.IsVisible) return;
        for (int i = 0; i < buttons_.Length; ++i)
        {
            buttons_[i].SetSelected(i == 2);
        }
        scene_controller_.switch_object_ = progress_medals_state_.MyTransform;
    }
    
    void onRequestConnectToLeaderboard(bool okPressed)
    {
        if (okPressed)
        {
            // Logs in only when OK was pressed; results come back through Leaderboard events, such
            // as those ProgressRankingState subscribes to.
            ComponentSingleton<Leaderboard>.Instance.login();
        }
    }

    public void HidePanels(System.Action callback)
    {
        for (int i = 0; i < mover_.Length; ++i)
        {
            if (i == 0)
            {
                // Only the first mover gets the callback, so it fires once, when that mover's hide
                // finishes.
                mover_[i].HidePanel(false, callback);
            }
            else
            {
                mover_[i].HidePanel(false, null);
            }
        }
    }

    public void ShowConnectMessage()
    {
        // Uses localisation keys for title, text and button; the close delegate routes the
        // player's choice to onRequestConnectToLeaderboard.
        message_box_connect_.Show("MENU_PROGRESS_LOGIN_TITLE", "MENU_PROGRESS_LOGIN_TEXT", "MENU_PROGRESS_CONNECT", false, MessageBox.MessageType.Notification, new MessageBox.messageBoxClosedDelegate(onRequestConnectToLeaderboard), string.Empty, null);
    }
}
