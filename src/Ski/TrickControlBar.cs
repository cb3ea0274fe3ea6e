/*
 * Keeps a pool of five trick buttons, created once from Button_prefab_. setMode fills the pool
 * from the feature's trick list for the section and momentum level, and highlights a first pick,
 * either random or the first trick. BtnPress moves the highlight, and getCurrentTrick reads the
 * trick under it. Every button also sends HideTutorial to trick_tutorial_ and is added to its
 * buttons_ list.
 */
using UnityEngine;

public class TrickControlBar : CustomMonoBehaviour
{
    private int buttons_buffer_size_ = 5;

    private Slowmo slowmo_;
    /// <summary>
    /// Looks up the Slowmo on this object on first use and caches it.
    /// </summary>
    Slowmo SlomotionController { get { if (!slowmo_) slowmo_ = GetComponent<Slowmo>(MyGameObject); return slowmo_; } }

    private SkiTrickList feature_trick_list_;
    private int selected_index_ = -1;

    public GameObject Button_prefab_;
    public Transform[] button_transforms_;
    private TrickButtonWrapper[] buttons_;

    public Color inactive_color_ = Color.white;
    public Color inactive_text_color_ = Color.grey;
    public Color active_text_color_ = Color.white;

    private Color active_color_ = Color.white;

    private float selection_countdown_ = 0f;

    public TutorialBox trick_tutorial_;
    public SpeedControlBar speed_control_bar_;

    void Awake()
    {
        // The null check lets setMode call Awake early without building the pool twice.
        if (buttons_ == null)
        {
            buttons_ = new TrickButtonWrapper[buttons_buffer_size_];
            for (int b_i = 0; b_i < buttons_buffer_size_; ++b_i)
            {
                buttons_[b_i] = GetComponent<TrickButtonWrapper>(GameObject.Instantiate(Button_prefab_) as GameObject, true);
                buttons_[b_i].button_message_.target = MyGameObject;
                buttons_[b_i].button_message_.functionName = "BtnPress";
                UIButtonMessage ui_btn_msg = buttons_[b_i].button_message_.gameObject.AddComponent<UIButtonMessage>();
                ui_btn_msg.functionName = "HideTutorial";
                ui_btn_msg.target = trick_tutorial_.MyGameObject;
                // The tutorial gets each button added to its buttons_ array.
                ArrayUtil.ArrayAdd(ref trick_tutorial_.buttons_, buttons_[b_i].MyGameObject);
            }
        }
    }

    void Update()
    {     

    }

    public void setMode(FeatureDesc feature_, int section_index, bool use_rail_lists_, SectionedMomentumLevel momentum, Color current_momentum_color)
    {
        if (!feature_)
            return;

        // setMode can run before Unity has called Awake, so the pool is built on demand.
        if (buttons_ == null)
            Awake();

        active_color_ = current_momentum_color;
        
        selection_countdown_ = 0f;
        
        SectionedMomentumLevel momentum_level = momentum; 
        feature_trick_list_ = feature_.getTrickList(section_index, momentum_level, use_rail_lists_);            
        
        SlomotionController.enabled = false;
        
        // Random.Range with ints excludes the upper bound, so the pick lies in [0, count). With a
        // null or empty list it returns 0.
        if (ComponentSingleton<SkiRaceGameScene>.Instance.enable_random_trick_choice_)
            selected_index_ = UnityEngine.Random.Range(0, feature_trick_list_.trick_list_ != null ? feature_trick_list_.trick_list_.Length : 0);
        else
            selected_index_ = 0;

        int active_trick_count = feature_trick_list_.trick_list_.Length;
        // These checks only log; setMode carries on anyway.
        if (active_trick_count > buttons_.Length)
        {
            Debug.LogError(" not enough buttons for the trick selection");
        }
        if (active_trick_count > button_transforms_.Length)
        {
            Debug.LogError(" not enough buttons positions for the trick selection");
        }

        // The last argument is 3 minus the chosen path: path 0 → 3, 1 → 2, 2 → 1.
        feature_.setTrickPerams(feature_trick_list_, momentum_level, 3 - ComponentSingleton<SkiRaceGameScene>.Instance.chosen_fixed_path_);
        ComponentSingleton<AudioMixer>.Instance.add_trick_base_pitch_ = 1.44f;

        // button_transforms_ is indexed for every pooled button, so it needs at least
        // buttons_buffer_size_ entries. Buttons past the trick count get a null trick. All buttons
        // start with the inactive colours.
        for (int b_i = 0; b_i < buttons_.Length; ++b_i)
        {
            if (b_i < active_trick_count)
            {
                buttons_[b_i].setTrick(b_i, button_transforms_[b_i].transform, feature_trick_list_.trick_list_[b_i]);
            }
            else
                buttons_[b_i].setTrick(b_i, null, null);
            button_transforms_[b_i].gameObject.SetActive(true);
            buttons_[b_i].sprite_.color = inactive_color_;
            buttons_[b_i].label_.color = inactive_text_color_;
        }
        MyGameObject.SetActive(true);

        // The initial selection is highlighted after every button has been reset.
        buttons_[selected_index_].sprite_.color = active_color_;
        buttons_[selected_index_].label_.color = active_text_color_;

        speed_control_bar_.speed_bar_wrapper_.ResetBarColor();
        if (feature_.feature_id_ > 3 && ComponentSingleton<SkiRaceGameScene>.Instance.tutorial_enabled_ && trick_tutorial_)
        {
            Transform tut_pos = trick_tutorial_.transform;
            // The tutorial is placed 200 units above the last active button; with 3 tricks that is
            // button_transforms_[2].
            float btn_y = active_trick_count <= button_transforms_.Length ? button_transforms_[active_trick_count - 1].localPosition.y : 0;
            tut_pos.localPosition = new Vector3(tut_pos.localPosition.x, btn_y + 200, 0f);
            // Only feature 4 makes the tutorial blocking.
            trick_tutorial_.blocking_tutorial_ = feature_.feature_id_ == 4;
            trick_tutorial_.ShowTutorial();
        }
    }

    void BtnPress(GameObject obj)
    {
        StaticDbg.__LOG(obj + " pressed ");
        // A linear search over the pool; an object that is not one of the buttons changes nothing.
        for (int b_i = 0; b_i < buttons_.Length; ++b_i)
        {
            if (buttons_[b_i].button_message_.gameObject == obj)
            {
                buttons_[selected_index_].sprite_.color = inactive_color_;
                buttons_[selected_index_].label_.color = inactive_text_color_;

                // The panel animation plays only when the selection actually changes.
                if(b_i != selected_index_)
                    speed_control_bar_.speed_bar_wrapper_.trick_target_.StartPanelAnim();

                selected_index_ = b_i;
                buttons_[selected_index_].sprite_.color = active_color_;
                buttons_[selected_index_].label_.color = active_text_color_;

                ComponentSingleton<SoundTools>.Instance.playSoundOneShot("default_button", 0, ComponentSingleton<AudioMixer>.Instance.default_button_, false, 0.98f, 1.02f);
                StaticDbg.__LOG(buttons_[b_i].trick_desc_ + " Chosen ");
                break;
            }
        }
    }

    public SkiTrickDesc getCurrentTrick()
    {
        // Before the first setMode, selected_index_ is −1, so this returns null.
        if (selected_index_ < 0)
            return null;
        return buttons_[selected_index_].trick_desc_;
    }

    public int getCurrentTrickDirection()
    {
        return 1;
    }
}
