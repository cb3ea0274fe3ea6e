/*
 * Implements the platform layer on Google Play Game Services. InitPlayService marks the platform
 * initialized at once and then starts the service, so IsInitialized does not wait for any event.
 * Sign-in is started by AuthenticateUser, and its outcome arrives through the authentication
 * events, which pass true or false to the callback set by Platform.AuthenticateUser. The other
 * registered events are only logged.
 */
using UnityEngine;

public class AndroidPlatform : PlatformImpl
{

	public override void AuthenticateUser()
	{
		PlayGameServices.authenticate ();
	}
	
	public override bool IsAuthenticated()
	{
		return PlayGameServices.isSignedIn ();
	}

	public override void InitPlayService()
	{
		StaticDbg.__LOG ("InitPlayService");

		// Set before init and without waiting for a result, unlike the Amazon path, which sets it
		// from the service events.
		initialized_ = true;

		PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com",true,true, true);
	}
	
	public override void InitAchievementManager()
	{
		StaticDbg.__LOG ("initAchievementManager");
		var go = new GameObject ("AchievementManager") { transform = { parent = gameObject.transform } };
		go.AddComponent<AndroidAchievements> ();
	}

	/// <summary>
	/// Each handler added here is removed in UnregisterListeners, which Platform calls from
	/// OnDestroy; the two lists must stay in step or a destroyed component keeps receiving
	/// GPGManager events.
	/// </summary>
	public override void RegisterListeners()
	{
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
		GPGManager.reloadDataForKeyFailedEvent += reloadDataForKeyFailedEvent;
		GPGManager.reloadDataForKeySucceededEvent += reloadDataForKeySucceededEvent;

	}

	public override void UnregisterListeners()
	{
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent -= licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent -= profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent -= userSignedOutEvent;
		GPGManager.reloadDataForKeyFailedEvent -= reloadDataForKeyFailedEvent;
		GPGManager.reloadDataForKeySucceededEvent -= reloadDataForKeySucceededEvent;
	}

	private void authenticationSucceededEvent(string param)
	{
		StaticDbg.__LOG( "authenticationSucceededEvent: " + param );
		// callback_ holds whatever Platform.AuthenticateUser last passed in, so any later
		// authentication event reports to that same caller.
		if (callback_ != null) callback_(true);
	}
	
	private void authenticationFailedEvent(string error)
	{
		StaticDbg.__LOG( "authenticationFailedEvent: " + error );
		if (callback_ != null) callback_(false);
	}
	
	private void licenseCheckFailedEvent()
	{
		StaticDbg.__LOG( "licenseCheckFailedEvent" );
	}
	
	private void profileImageLoadedAtPathEvent(string path)
	{
		StaticDbg.__LOG( "profileImageLoadedAtPathEvent: " + path );
	}
	
	private void userSignedOutEvent()
	{
		StaticDbg.__LOG( "userSignedOutEvent" );
	}
	
	private void reloadDataForKeyFailedEvent(string error)
	{
		StaticDbg.__LOG( "reloadDataForKeyFailedEvent: " + error );
	}
	
	private void reloadDataForKeySucceededEvent(string param)
	{
		StaticDbg.__LOG( "reloadDataForKeySucceededEvent: " + param );
	}
}
