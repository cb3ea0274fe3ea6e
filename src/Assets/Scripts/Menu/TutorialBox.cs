/*
 * Shows a tutorial overlay that takes over UI input while active. Enabling it limits the parent
 * UICamera to the GUIMessageBox layer and moves the listed buttons onto that layer; disabling
 * restores both layers and the buttons. A blocking tutorial holds Time.timeScale at 0 each frame
 * until it is hidden. A positive show_time_ hides it after that much real time.
 */
using UnityEngine;

public class TutorialBox : CustomMonoBehaviour
{
	public GameObject[] buttons_;

	public bool blocking_tutorial_ = false;

	private float current_active_time_ = 0.0f;

	/// <summary>
	/// Any value of zero or below, such as the default -1, turns off the automatic hide.
	/// </summary>
	public float show_time_ = -1.0f;

	private UICamera ui_camera_;
	private int ngui_layer_;
	private int ngui_messagebox_layer_;

	private TweenAlpha alpha_;
	private TweenScale scaler_;

	private bool init_ = false;

	private void Awake()
	{
		Init();
	}

	private void OnEnable()
	{
		Init();

		current_active_time_ = 0f;

		if (ui_camera_ != null)
		{
			ui_camera_.eventReceiverMask = 1 << ngui_messagebox_layer_;
			ChangeButtonLayer(true);
		}
	}

	private void OnDisable()
	{
		Init();

		current_active_time_ = 0f;

		if (ui_camera_ != null)
		{
			ui_camera_.eventReceiverMask = (1 << ngui_layer_) | (1 << ngui_messagebox_layer_);
			ChangeButtonLayer(false);
		}

		// Hiding on disable also restores timeScale for blocking tutorials, however the object was
		// turned off.
		HideTutorial();
	}

	void Update()
	{
		if (blocking_tutorial_)
		{
			// Set again every frame, so other code cannot resume time while a blocking tutorial is
			// shown.
			Time.timeScale = 0f;
		}

		current_active_time_ += ComponentSingleton<SkiRaceGameScene>.Instance.RealTime.realTimeDelta;

		if (show_time_ > 0 && current_active_time_ > show_time_)
		{
			HideTutorial();
		}
	}

	private void Init()
	{
		if (init_)
			return;

		init_ = true;

		ngui_layer_ = LayerMask.NameToLayer("GUI");
		ngui_messagebox_layer_ = LayerMask.NameToLayer("GUIMessageBox");

		ui_camera_ = FindComponentInParent<UICamera>(transform);

		alpha_ = GetComponent<TweenAlpha>();
		scaler_ = GetComponent<TweenScale>();
	}

	public void ShowTutorial()
	{
		Init();

		if (alpha_ != null)
		{
			alpha_.Reset();
			alpha_.Play(true);
		}

		if (scaler_ != null)
		{
			scaler_.Reset();
			scaler_.Play(true);
		}

		NGUITools.SetActive(gameObject, true);
	}

	public void HideTutorial()
	{
		NGUITools.SetActive(gameObject, false);

		if (blocking_tutorial_)
		{
			Time.timeScale = 1f;
		}
	}

	private void ChangeButtonLayer(bool flag)
	{
		if (buttons_ == null)
			return;

		for (int i = 0; i < buttons_.Length; i++)
		{
			if (buttons_[i] != null)
				buttons_[i].layer = flag ? ngui_messagebox_layer_ : ngui_layer_;
		}
	}
}
