/*
 * Shows the pressed sprite only while the button is held; it is hidden on Awake and on release.
 */
using UnityEngine;

public class TrickSelectButtonPress : MonoBehaviour {

	public UISprite pressed_sprite_;
	
	void Awake()
	{
		pressed_sprite_.gameObject.SetActive(false);
	}
	
	public virtual void OnPress( bool isPressed)
	{
		if(isPressed)
		{
			pressed_sprite_.gameObject.SetActive(true);
		}
		else
		{
			pressed_sprite_.gameObject.SetActive(false);
		}
	}
}
