/*
 * Shows one popup at a time in one of three layouts (notification, achievement, medal) and queues
 * the rest. Show displays a message at once when the box is hidden, and otherwise appends it to
 * MessageQueue. onButtonOK hides the box, restores UI input, runs the caller's callback, then
 * shows the oldest queued message. A separate delayed queue collects messages through
 * AddToDelayedQueue until ShowDelayedQueue pushes them through Show. Locking the UI narrows the
 * parent UICamera's event mask to the GUIMessageBox layer until the box is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageBox : CustomMonoBehaviour 
{
	public delegate void messageBoxClosedDelegate(bool okPressed);

	public enum MessageType
	{
		Notification,
		Achievement,
		Medal
	};

	public GameObject contentNotification;
		public UILabel labelNotificationTop;
		public UILabel labelNotificationCenter;
		public UILabel labelNotificationButton;

	public GameObject contentAchievement;		
		public UILabel labelAchievementTop;
		public UILabel labelAchievementCenter;		

		public UITexture achievement_texture_;

		/// <summary>
		/// Found among the parents on first initialization; its event mask is narrowed when a
		/// message locks the UI and widened again on close.
		/// </summary>
		private UICamera uiCamera;

		public TweenScale achievement_scaler_;
		public TweenAlpha achievement_alpha_;	

	public GameObject contentMedal;
		public UILabel	labelMedalTop;
		public UILabel labelMedalCenter;
		public UISprite spriteMedal;

		public TweenScale medal_scaler_;
		public TweenAlpha medal_alpha_;	

	public GameObject shared_elements_;

	private bool isInitialized = false;  // To prevent an Awake/Start bug
	
	public messageBoxClosedDelegate onClosed;
	
	// This flag tracks if the message box is visible, and is synchronised between active/inactive states
	private bool isVisible;

	public bool IsVisible
	{
		get { return isVisible; }
		// Initializes first because this can run while the object is still inactive and Awake has
		// not happened yet; the flag and the object's active state are always set together.
		private set 
		{ 
			Initialize();
			isVisible = value; gameObject.SetActive(value); 
		}
	}
	
	private List<MessageBoxMessage> DelayedMessageQueue
	{
		get { return delayed_message_queue_; }
		set { delayed_message_queue_ = value; }
	}

	private List<MessageBoxMessage> delayed_message_queue_ = new List<MessageBoxMessage>();

	private List<MessageBoxMessage> MessageQueue
	{
		get { return message_queue_; }
		set { message_queue_ = value; }
	}

	private List<MessageBoxMessage> message_queue_ = new List<MessageBoxMessage>();
	
	public void Awake()
	{
		Initialize();
	}
	
	private void Initialize()
	{
		if (!isInitialized)
		{
			// MessageQueue starts fresh, but an existing delayed list is kept, so messages added
			// through AddToDelayedQueue before initialization survive.
			MessageQueue = new List<MessageBoxMessage>();

			if (DelayedMessageQueue == null)
			{
				DelayedMessageQueue = new List<MessageBoxMessage>();
			}

			ngui_layer_ = LayerMask.NameToLayer("GUI");
			ngui_messagebox_layer_ = LayerMask.NameToLayer("GUIMessageBox");
			uiCamera = FindComponentInParent<UICamera>(transform);

			isInitialized = true;
		}
	}

	private int ngui_layer_;
	private int ngui_messagebox_layer_;
	/// <summary>
	/// True while an achievement or medal is on screen; HasRewardMessages reads it together with
	/// isVisible.
	/// </summary>
	private bool reward_showing_ = false;
	
	public void Reset()
	{
		isVisible = false;
		//Reset MessageBox state vars
	}
	
	public void Show(string messageTopLoca, string messageCenterLoca,  string buttonCenterLoca, bool lockUI, MessageType messageType, messageBoxClosedDelegate onClosed, string imgName, Texture tex)
	{
		// A hidden box shows the message now; a visible one stores it, and onButtonOK later shows
		// stored messages in arrival order.
		if (!IsVisible) 
		{
			IsVisible = true;
			// Assumes a reward layout; only the Notification case clears it again.
			reward_showing_ = true;

			switch (messageType) {
				case MessageType.Notification:
				reward_showing_ = false;
				labelNotificationTop.text = Localization.Localize(messageTopLoca);
				labelNotificationCenter.text = Localization.Localize(messageCenterLoca);
				labelNotificationButton.text = Localization.Localize(buttonCenterLoca);
				break;
				case MessageType.Achievement:
				labelAchievementTop.text = Localization.Localize(messageTopLoca);
				labelAchievementCenter.text = Localization.Localize(messageCenterLoca);
				achievement_texture_.mainTexture = tex;
				achievement_scaler_.Reset();
				achievement_scaler_.Play(true);
				achievement_alpha_.Reset();
				achievement_alpha_.Play(true);
				break;
				case MessageType.Medal:
				labelMedalTop.text = Localization.Localize(messageTopLoca);
				labelMedalCenter.text = Localization.Localize(messageCenterLoca);
				spriteMedal.spriteName = imgName;

				// The sprite names "gold-1" and "bronze-1" each select a fixed tint for the center
				// label; any other name gets a grey with equal channels.
				if (imgName == "gold-1")
				{
					labelMedalCenter.color = new Color(171.0f/255, 161.0f/255, 92.0f/255);
				}
				else if (imgName == "bronze-1")
				{
					labelMedalCenter.color = new Color(142.0f/255, 115.0f/255, 92.0f/255);
				}
				else
				{
					labelMedalCenter.color = new Color(108.0f/255, 108.0f/255, 108.0f/255);
				}

				medal_scaler_.Reset();
				medal_scaler_.Play(true);
				medal_alpha_.Reset();
				medal_alpha_.Play(true);
				break;
			}

			// The shared elements appear only with the achievement and medal layouts.
			NGUITools.SetActive(shared_elements_, messageType != MessageType.Notification);
			
			// Each display replaces the callback, which is why every queued message carries its
			// own OnClosed.
			this.onClosed = onClosed;
			
			// Only widgets on the GUIMessageBox layer then receive input; for example, if that
			// layer were 9, the mask would be 1 << 9 = 512.
			if(lockUI)
				this.uiCamera.eventReceiverMask = 1 << ngui_messagebox_layer_;
			
			// switch message based on type
			EnableElementsByType(messageType);
		}
		else
		{
			MessageQueue.Add(new MessageBoxMessage() 
			{
			    MessageTopLoca = messageTopLoca,
			    MessageCenterLoca = messageCenterLoca,
			    ButtonCenterLoca = buttonCenterLoca,
			    OnClosed = onClosed,
			    LockUI = lockUI,
			    MessageType = messageType,
				ImageName = imgName,
				ImageTexture = tex
			});
		}
	}

	private void Show(MessageBoxMessage message)
	{
		Show(message.MessageTopLoca, message.MessageCenterLoca, message.ButtonCenterLoca, message.LockUI, message.MessageType, message.OnClosed, message.ImageName, message.ImageTexture);
	}
	
	public void AddToDelayedQueue(MessageBoxMessage message)
	{
		DelayedMessageQueue.Add(message);
	}

	/// <summary>
	/// The message currently on screen is not counted, only messages still waiting in either queue.
	/// </summary>
	public bool HasPendingMessages()
	{
		return DelayedMessageQueue.Count > 0 || MessageQueue.Count > 0;
	}

	/// <summary>
	/// Any type other than Notification counts as a reward, whether it is on screen or waiting in
	/// either queue.
	/// </summary>
	public bool HasRewardMessages()
	{
		if (isVisible && reward_showing_)
			return true;

		for (int i = 0; i < DelayedMessageQueue.Count; i++) {
			if (DelayedMessageQueue[i].MessageType != MessageType.Notification) {
				return true;
			}
		}

		for (int i = 0; i < MessageQueue.Count; i++) {
			if (MessageQueue[i].MessageType != MessageType.Notification) {
				return true;
			}
		}

		return false;
	}

	public void ShowDelayedQueue()
	{
		if (DelayedMessageQueue == null)
			return;

		// If the box is hidden, the first item shows and the rest go to MessageQueue; if it is
		// visible, all of them are queued.
		DelayedMessageQueue.ForEach(item => 
		{                   
			Show(item);
		});
		
		DelayedMessageQueue.Clear();
	}

	public void onButtonOK()
	{
		if(isVisible)
		{
			IsVisible = false;

			// The mask goes back to the GUI and GUIMessageBox layers whether or not the message
			// locked the UI.
			uiCamera.eventReceiverMask = 1 << ngui_layer_;
			uiCamera.eventReceiverMask |= ( 1 << ngui_messagebox_layer_);

			// The callback runs before the next message is shown. If the callback itself opens a
			// new message, Show(MessageQueue[0]) finds the box visible and appends a copy, and
			// RemoveAt(0) then drops the original, so the queued message moves to the end of the
			// queue instead of being lost.
			if (onClosed != null) 
				onClosed(true);
			
			if(MessageQueue.Count > 0)
			{
				Show(MessageQueue[0]);
				
				MessageQueue.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Activates exactly one layout, matching the type, and plays the type's one-shot sounds; a
	/// notification plays none.
	/// </summary>
	private void EnableElementsByType(MessageType messageType)
	{
		StaticDbg.__LOG("enable type " + messageType);

		contentNotification.SetActive(messageType == MessageType.Notification);
		contentAchievement.SetActive(messageType == MessageType.Achievement);
		contentMedal.SetActive(messageType == MessageType.Medal);

		float pitch = 1.1f;

		if (messageType == MessageType.Achievement)
		{
			ComponentSingleton<SoundTools>.Instance.playSoundOneShot("reward", 0,  ComponentSingleton<AudioMixer>.Instance.reward_vol_, false, 0.98f, 1.02f, SoundTools.OneShotOutput.DEFAULT);
		}
		if (messageType == MessageType.Medal)
		{	
			ComponentSingleton<SoundTools>.Instance.playSoundOneShot("add_trick_base", 0,  ComponentSingleton<AudioMixer>.Instance.add_trick_base_vol_, false, pitch, pitch, SoundTools.OneShotOutput.ADD_TRICK_BASE);

			ComponentSingleton<SoundTools>.Instance.playSoundOneShot("medal", 0,  ComponentSingleton<AudioMixer>.Instance.medal_vol_, false, 0.98f, 1.02f, SoundTools.OneShotOutput.DEFAULT);
		}
	}
}

/// <summary>
/// Holds every argument of Show so that a message can wait in a queue. The three Loca strings are
/// keys passed through Localization.Localize only when the message is displayed.
/// </summary>
public class MessageBoxMessage
{
	public string MessageTopLoca { get; set; }

	public string MessageCenterLoca { get; set; }

	public string ButtonCenterLoca { get; set; }

	public MessageBox.messageBoxClosedDelegate OnClosed { get; set; }
	
	public bool LockUI { get; set; }
	
	public MessageBox.MessageType MessageType { get; set; }

	public string ImageName { get; set; }

	public Texture ImageTexture { get; set; }

}
