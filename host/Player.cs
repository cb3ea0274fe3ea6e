// The Unity player's part: loads scene 0, runs the frames and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Player
{
	static Vector2 touch_position_;

	public static float FrameStep
	{
		// A targetFrameRate of zero or below counts as 30 fps, so a step is never a division by
		// zero: 30 fps gives 1/30 s, 60 gives 1/60 s.
		get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
	}

	//---------------------------------------------------------------------
	public static void Boot(int scene = 0)
	{
		Scenes.Register();
		Application.LoadLevel(scene);
		// One frame runs so the loaded scene has stepped before the first command.
		Wait(0);
	}

	//---------------------------------------------------------------------
	public static void Wait(float seconds)
	{
		// At least one frame always runs, so Wait(0) advances exactly one frame. At 30 fps, 1 s is
		// 30 frames and 0.01 s rounds to 0, which becomes 1.
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
		for (int i = 0; i < frames; ++i)
		{
			PlayerLoop.Step(FrameStep);
		}
	}

	//---------------------------------------------------------------------
	// the active object of that name, or null; a path's end (PARENT/NAME, as show prints it) picks among objects of one name
	public static GameObject Find(string name)
	{
		string[] parts = name.Split('/');
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			Transform t = go.transform;
			int i = parts.Length - 1;
			// Matches the path from its last part upward through the parents. Parts above the
			// path's first are not checked, and a hierarchy shorter than the path leaves i at 0 or
			// above, so there is no match.
			while (i >= 0 && t && t.name == parts[i])
			{
				t = t.parent;
				--i;
			}
			// An inactive match is passed over, so it cannot hide an active object of the same
			// name found later.
			if (i < 0 && go.activeInHierarchy)
			{
				return go;
			}
		}
		return null;
	}

	//---------------------------------------------------------------------
	// what the screen shows: each active label's text, sprite's name (and place and width where the game sizes it) and slider's value, by object
	public static List<string> Show()
	{
		List<string> lines = new List<string>();
		foreach (UIWidget widget in UnityEngine.Object.FindObjectsOfType(typeof(UIWidget)))
		{
			if (!widget.enabled)
			{
				continue;
			}
			UILabel label = widget as UILabel;
			UISprite sprite = widget as UISprite;
			if (label != null)
			{
				lines.Add(path(widget) + ": \"" + label.text + "\"");
			}
			else if (sprite != null)
			{
				lines.Add(path(widget) + ": [" + sprite.spriteName + "]" + sized(sprite.transform));
			}
		}
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType(typeof(UISlider)))
		{
			// Invariant culture keeps the decimal point a '.' whatever the machine's locale.
			lines.Add(path(slider) + ": <" + slider.sliderValue.ToString(CultureInfo.InvariantCulture) + ">");
		}
		return lines;
	}

	// a sprite the game sizes (a bar, a window): its place in the space of the path's first object, and its width
	static string sized(Transform t)
	{
		if (t.localScale == Vector3.one)
		{
			return string.Empty;
		}
		// The grandparent, or else the parent, is the first object that path prints; with no
		// parent, the world position is used.
		Transform top = t.parent && t.parent.parent ? t.parent.parent : t.parent;
		Vector3 at = top ? top.InverseTransformPoint(t.position) : t.position;
		return " at " + at.x.ToString("0.##", CultureInfo.InvariantCulture) + " width " + t.localScale.x.ToString("0.##", CultureInfo.InvariantCulture);
	}

	// the widget's object with its parent and grandparent
	static string path(Component widget)
	{
		string path = widget.name;
		Transform t = widget.transform.parent;
		for (int i = 0; i < 2 && t; ++i, t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}

	//---------------------------------------------------------------------
	// runs one typed command; false when the program should end
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		// Rejoined with single spaces, so a name may hold spaces; runs of spaces or tabs collapse
		// to one.
		string arg = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : string.Empty;
		switch (words[0])
		{
			case "click":
			case "press":
			case "release":
				GameObject target = Find(arg);
				if (target == null)
				{
					Console.WriteLine("no active object named '" + arg + "'");
					return true;
				}
				bool delivered = words[0] == "click" ? UICamera.Notify(target, "OnClick", null) : UICamera.Notify(target, "OnPress", words[0] == "press");
				if (!delivered)
				{
					Console.WriteLine("'" + arg + "' does not take input now");
				}
				// One frame runs so the input's effect is visible to the next command.
				Wait(0);
				break;
			case "slide":
				float value = 0f;
				// Exactly three words, so a slider's name here cannot hold a space. Find runs only
				// once the value has parsed.
				GameObject slid = words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? Find(words[1]) : null;
				UISlider slider = slid ? slid.GetComponent<UISlider>() : null;
				if (slider == null)
				{
					Console.WriteLine("slide takes an active slider's name and a value from 0 to 1");
					return true;
				}
				// as a drag of the thumb ends: the value changes and the receiver gets its message
				if (UICamera.Takes(slid))
				{
					slider.sliderValue = value;
				}
				else
				{
					Console.WriteLine("'" + words[1] + "' does not take input now");
				}
				Wait(0);
				break;
			case "touch":
				float x = Screen.width * 0.5f, y = Screen.height * 0.5f;
				// With fewer than four words the touch lands on the screen's centre; with four,
				// both coordinates must parse.
				if (words.Length > 1 && words[1] == "down" && (words.Length < 4 || float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y)))
				{
					// Kept so that "up" ends the touch where "down" began it.
					touch_position_ = new Vector2(x, y);
					Input.SetTouches(new Touch(0, touch_position_, TouchPhase.Began, 1));
				}
				else if (words.Length > 1 && words[1] == "up")
				{
					Input.SetTouches(new Touch(0, touch_position_, TouchPhase.Ended, 1));
				}
				else
				{
					Console.WriteLine("touch takes 'down [x y]' or 'up'");
					return true;
				}
				Wait(0);
				break;
			case "key":
				if (arg != "escape")
				{
					Console.WriteLine("unknown key '" + arg + "'");
					return true;
				}
				Input.PressKey(KeyCode.Escape);
				Wait(0);
				break;
			case "wait":
				float seconds;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					Console.WriteLine("wait takes a number of seconds");
					return true;
				}
				Wait(seconds);
				break;
			case "show":
				foreach (string shown in Show())
				{
					Console.WriteLine(shown);
				}
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command '" + words[0] + "'");
				break;
		}
		return true;
	}

	//---------------------------------------------------------------------
	// the scene to start from: 0 (the game) unless an index is given (2: the leaderboard test screen)
	public static void Main(string[] args)
	{
		// args[0] must be an integer; int.Parse throws on anything else.
		Boot(args.Length > 0 ? int.Parse(args[0]) : 0);
		string line;
		// Ends at the end of input or on "quit"; the prefs are saved only when the loop ends this
		// way.
		while ((line = Console.ReadLine()) != null && Execute(line))
		{
		}
		PlayerPrefs.Save();
	}
}
