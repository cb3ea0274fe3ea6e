// Scene building helpers: the objects and inspector references that Unity's scene files would hold.
using UnityEngine;

public static class Build
{
	/// <summary>
	/// Each layer is looked up by name once, when the class is first used; LayerMask.NameToLayer
	/// gives -1 when no layer has that name.
	/// </summary>
	public static int gui_layer_ = LayerMask.NameToLayer("GUI");
	public static int message_box_layer_ = LayerMask.NameToLayer("GUIMessageBox");

	//---------------------------------------------------------------------
	public static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		// Unity's bool test is false for a null or destroyed parent, and then the object stays at
		// the scene root on the default layer. With a parent, the new object takes the parent's
		// layer at creation only, so a root set to a layer passes it to children built after that.
		if (parent)
		{
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		// Returns the new component, not the object, so callers reach the object through it.
		return Obj(name, parent).AddComponent<T>();
	}

	//---------------------------------------------------------------------
	public static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(string name, Transform parent, string sprite)
	{
		UISprite s = Add<UISprite>(name, parent);
		s.spriteName = sprite;
		return s;
	}

	// a clickable object that sends function_name to target, with its caption
	public static UIButtonMessage Button(string name, Transform parent, GameObject target, string function_name, string caption)
	{
		UIButtonMessage button = Add<UIButtonMessage>(name, parent);
		button.target = target;
		button.functionName = function_name;
		// The caption label is the button's first child. tab() relies on that when it looks up the
		// caption as the first UILabel below the button.
		Label(name + "Label", button.transform, caption);
		return button;
	}

	// a panel that slides in from from to to
	public static PositionTweenedObject Panel(string name, Transform parent, Vector3 from, Vector3 to)
	{
		PositionTweenedObject panel = Add<PositionTweenedObject>(name, parent);
		// A TweenPosition must already be on the object once PositionTweenedObject is added, since
		// nothing here adds one and the next lines use it.
		TweenPosition tween = panel.GetComponent<TweenPosition>();
		tween.from = from;
		tween.to = to;
		tween.duration = 0.3f;
		// The tween is disabled, the panel is placed at from and the object is deactivated. The
		// panel stays hidden, parked at its start point, until something enables it and plays the
		// tween toward to.
		tween.enabled = false;
		panel.transform.localPosition = from;
		panel.gameObject.SetActive(false);
		return panel;
	}

	public static T Asset<T>(string name) where T : ScriptableObject
	{
		// The instance is made in memory and not loaded from an asset file; the name only labels
		// it.
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = name;
		return asset;
	}
}
