/*
 * Waits for the platform layer to come up, then loads scene 1 once and destroys itself. Start
 * initialises the platform's com_mgr_ and begins loading at once if the platform is ready.
 * Otherwise Update keeps retrying every frame until the platform reports ready or 30 seconds of
 * game time pass. The loading_ flag makes sure only one load ever starts.
 */
using UnityEngine;
using System.Collections;

public class GameLoader : MonoBehaviour {

	private float start_time_;
	/// <summary>
	/// Set by loadIntoGame; Start, Update and AuthenticationFinished can all launch it, and this
	/// flag keeps that to a single load.
	/// </summary>
	private bool loading_;
	private bool authentication_pending_;

	// Use this for initialization
	void Start () {
	
		loading_ = false;
		start_time_ = Time.time;

		ComponentSingleton<Platform>.Instance.com_mgr_.Init();
		if(ComponentSingleton<Platform>.Instance.IsInitialized())
			StartCoroutine(loadIntoGame());
	}
	
	// Update is called once per frame
	void Update () {

		if(loading_ || authentication_pending_)
			return;

		// After 30 seconds the load starts even if the platform never reports initialised.
		if(Time.time - start_time_ > 30 || ComponentSingleton<Platform>.Instance.IsInitialized())
		{
			StartCoroutine(loadIntoGame());
		}
	}

	private IEnumerator loadIntoGame()
	{
		// StartCoroutine runs this body up to the first yield right away, so loading_ is already
		// true by the next Update check.
		if(!loading_)
		{
			StaticDbg.__LOG("loadIntoGame after " + (Time.time - start_time_));
			loading_ = true;

			yield return SceneManager.instance_.StartCoroutine(SceneManager.LoadScene(1, true));

			// The loader is destroyed only after the scene-1 load coroutine has finished.
			Destroy(gameObject);
		}
	}

	private IEnumerator startAuthentication()
	{
		if(!authentication_pending_)
		{
			authentication_pending_ = true;
			yield return new WaitForSeconds(1);
			ComponentSingleton<Platform>.Instance.AuthenticateUser(AuthenticationFinished);
		}
	}

	private void AuthenticationFinished(bool success)
	{
		StaticDbg.__LOG("AuthenticationFinished");
		// A callback that arrives after loading began leaves authentication_pending_ set.
		if(loading_)
			return;
		
		authentication_pending_ = false;
		if(ComponentSingleton<Platform>.Instance.IsInitialized())
			StartCoroutine(loadIntoGame());
	}
}
