/*
 * PlatformImpl is the base that store-specific back ends override, and Platform is the singleton
 * that owns one. Awake sets the language, then adds the Amazon back end when supports_gamecircle_
 * is set and the Google one otherwise. It then registers the back end's listeners, starts its play
 * service and, if achievements are supported, creates the achievement manager. The UI calls
 * AuthenticateUser, which stores the callback on the back end before starting sign-in so the
 * result events can report to it.
 */
using UnityEngine;

public class PlatformImpl : MonoBehaviour {
	
	
	public PlatformCallback CurrentCallback{ set { callback_ = value ; } }

	public virtual void RegisterListeners(){}
	public virtual void UnregisterListeners(){}
	public virtual void InitPlayService(){}
	public virtual void InitAchievementManager(){}
	public virtual bool IsInitialized(){ return initialized_; }
	public virtual void AuthenticateUser(){}
	public virtual bool IsAuthenticated(){return false;}

	protected bool initialized_ = false;

	protected PlatformCallback callback_ = null;
};

public class Platform : ComponentSingleton<Platform>
{
	
	public	bool supports_gamecircle_ = false;

	public bool supports_achievements_ = true;

	private  PlatformImpl platform_;

	public CommunityManager com_mgr_;

	public override void Awake()
	{
		base.Awake();

		StaticDbg.__LOG ("init Platform");

		InitLocalization ();


		if( supports_gamecircle_ )
		{
			platform_ = gameObject.AddComponent<AmazonPlatform>();
		}
		else
		{
			platform_ = gameObject.AddComponent<AndroidPlatform>();
		}
		
		// DefaultPlatform is added only if AddComponent returned null for the chosen back end.
		if( platform_ == null )
		{
			platform_ = gameObject.AddComponent<DefaultPlatform>();
		}

		// Listeners are attached before initPlatformSpecifics starts the service, so events raised
		// during start-up already have handlers.
		platform_.RegisterListeners();

		
		initPlatformSpecifics();
	}
	
	
	void OnDestroy()
	{
		platform_.UnregisterListeners();		
	}
	
	void initPlatformSpecifics()
	{
		platform_.InitPlayService ();

		if (supports_achievements_)
		{
			platform_.InitAchievementManager();	
		}
	}


	public bool IsInitialized()
	{
		return platform_.IsInitialized();
	}

	//called by the UI
	public void AuthenticateUser(PlatformCallback callback)
	{
		platform_.CurrentCallback = callback;
		platform_.AuthenticateUser ();
	}

	public bool IsAuthenticated()
	{
		return platform_.IsAuthenticated ();
	}

	void InitLocalization()
	{
		var instance = Localization.instance;

		StaticDbg.__LOG(Application.systemLanguage.ToString());
		// In the editor the language already set on the Localization instance is kept; on a
		// device, any language not listed falls back to "English".
		if(!Application.isEditor)
			switch (Application.systemLanguage)
		{
			case SystemLanguage.German:
				instance.currentLanguage = "de-DE";
				break;
			case SystemLanguage.French:
				instance.currentLanguage = "fr-FR";
				break;
			case SystemLanguage.Italian:
				instance.currentLanguage = "it-IT";
				break;
			case SystemLanguage.Spanish:
				instance.currentLanguage = "es-ES";
				break;
			case SystemLanguage.Portuguese:
				instance.currentLanguage = "pt-BR";
				break;
			case SystemLanguage.Japanese:
				instance.currentLanguage = "ja-JP";
				break;
			case SystemLanguage.Korean:
				instance.currentLanguage = "ko-KR";
				break;
			case SystemLanguage.Russian:
				instance.currentLanguage = "ru-RU";
				break;
			default:
				instance.currentLanguage = "English";
				break;
		}

	}

}
