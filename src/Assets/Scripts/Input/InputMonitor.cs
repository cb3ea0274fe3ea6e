/*
 * Turns the mouse (in the editor) or up to ten device touches into tap and swipe callbacks for
 * named screen rectangles. Callers register `InputArea` rects with a callback, and each finger id
 * gets one `InputDescription` slot in `inputs_`. `StartInput` fills that slot for areas under the
 * press that handle `TAP` or `SWIPE`, and tap areas get `INPUT_START`. On release, `EndInput`
 * sends `INPUT_RELEASE` to tap areas and `LEFT` or `RIGHT` to swipe areas containing the start
 * point, then empties the slot. A touch that moved and then holds still can end a swipe early
 * through `UpdateInput`.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bit flags, so one value can carry several types combined with `|`.
/// </summary>
public enum InputType
{
    UNDEFINED   = 0x00,
    TAP         = 0x01,
    FIRST_TAP   = 0x02,
    MULTI_TAP   = 0x04,
    SWIPE       = 0x08,
	DRAG		= 0x10,
}

/// <summary>
/// Argument sent to area callbacks. In this file only `INPUT_START`, `INPUT_RELEASE`, `LEFT` and
/// `RIGHT` are sent.
/// </summary>
public enum InputMode
{
    UNDEFINED,
    INPUT_START,
    INPUT_SAMPLE,
    INPUT_RELEASE,
    RIGHT,
    LEFT,
    UP,
    DOWN,
}

public delegate void InputCallback();
public delegate void InputCallback<T>(T arg1);

/// <summary>
/// State of one finger's press: accumulated type bits, start time and start position in screen
/// pixels.
/// </summary>
public class InputDescription
{
    InputType type_;
    float start_time_;
    Vector2 start_pos_;
    public bool moved_;

    public InputDescription(InputType type, float time, Vector2 pos)
    {
        type_ = type;
        start_time_ = time;
        start_pos_ = pos;
    }

    public InputType Type { get { return type_; } }
    public float StartTime { get { return start_time_; } }
    public Vector2 StartPosition { get { return start_pos_; } }

    /// <summary>
    /// Moves the reference point and time, so later distance checks measure from here.
    /// </summary>
    public void Update(float time, Vector2 pos)
    {
        start_time_ = time;
        start_pos_ = pos;
    }

    /// <summary>
    /// Example: `TAP` (0x01) then `SWIPE` (0x08) gives 0x09.
    /// </summary>
    public void AddInputType(InputType type)
    {
        type_ |= type;
    }

    public void ClearInputType(InputType type)
    {
        type_ &= ~type;
    }

    /// <summary>
    /// True if any bit is shared. For example, `type_` 0x09 queried with `SWIPE` 0x08 gives true.
    /// </summary>
    public bool IsOfType(InputType type)
    {
        return (type & type_) != 0;
    }
}

/// <summary>
/// A named rect in screen pixels with a callback. It is stored as `System.Delegate`, so both the
/// plain and the generic callback kinds fit.
/// </summary>
public class InputArea
{
    string name_;

    InputType type_;
    bool inverted_dir_ = false;
	System.Delegate on_input_;
    Rect rect_;

    public InputArea(string name, InputType type, Rect rect, System.Delegate on_input)
    {
        name_ = name;
        type_ = type;
        rect_ = rect;
        on_input_ = on_input;
    }

    public bool HandlesInputType(InputType type)
    {
        return (type & type_) != 0;
    }

    public bool IsInside(Vector2 pos)
    {
        return rect_.Contains(pos);
    }

    /// <summary>
    /// Invokes the stored delegate as a parameterless `InputCallback`. It is called directly or as
    /// the generic overload's fallback.
    /// </summary>
    public void ReportInput()
    {
		if(on_input_ != null)
		{
			(on_input_ as InputCallback)();
		}
    }

    /// <summary>
    /// An area registered with `InputCallback&lt;InputMode&gt;` receives the mode, for example
    /// `LEFT`. Any other stored delegate is called through the parameterless path.
    /// </summary>
    public void ReportInput<T>(T arg1)
    {
		if(on_input_ is InputCallback<T>)
		{
	        (on_input_ as InputCallback<T>)(arg1);
		}
		else
		{
			ReportInput();
		}
    }

    public string Name { get { return name_; } }
    public InputType Type { get { return type_; } }
    /// <summary>
    /// Flips the left/right decision in `EndInput`.
    /// </summary>
    public bool InvertedDirection { get { return inverted_dir_; } set { inverted_dir_ = value; } }
    public Rect Rect { get { return rect_; } }
}

public class InputMonitor : MonoBehaviour
{
    public InputType input_messages_;
    /// <summary>
    /// Overwritten in `Start` with 5% of screen width, for example 54 px on a 1080 px wide screen.
    /// </summary>
    public float min_swipe_distance_;
    public float max_swipe_time = 0.5f;

    /// <summary>
    /// Indexed by finger id (always 0 in the editor). A null entry means that finger has no tracked
    /// press.
    /// </summary>
    InputDescription[] inputs_ = new InputDescription[10];
    /// <summary>
    /// Registration order is the order in which callbacks fire.
    /// </summary>
    List<InputArea> input_areas_ = new List<InputArea>();

    void Start()
    {
        min_swipe_distance_ = 0.05f * Screen.width;
    }
    void Update()
    {
        // Only press and release frames are handled in the editor, so mouse swipes are judged at
        // release and never through `UpdateInput`.
        if(Application.isEditor)
        {
            // Track a single touch as a mouse.
            if (Input.GetMouseButtonDown(0))
            {
                StartInput(0, 1, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            else if (Input.GetMouseButtonUp(0))
            {
                EndInput(0, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
        }
        else
        {
            // Loop over all active touches since there's a max of 10 before they're ignored.
            foreach (Touch touch in Input.touches)
            {
                // See if we've encountered a finger beyond the first 10.
                if (touch.fingerId >= inputs_.Length)
                {
                    // Ignore it.
                    continue;
                }

                switch (touch.phase)
                {
                    // Clears the slot without any callback, so no release or swipe is reported.
                    case TouchPhase.Canceled:
                        // Something interrupted the process.
                        inputs_[touch.fingerId] = null;
                        break;
                    case TouchPhase.Began:
                        // Start processing the input.
                        StartInput(touch.fingerId, touch.tapCount, touch.position);
                        break;
                    case TouchPhase.Ended:
                        // Finger lifted.  End the input.
                        EndInput(touch.fingerId, touch.position);
                        break;
                    // With no slot yet, the current position is retried. For example, a drag that
                    // began outside every area starts a tap the first frame it moves into a tap
                    // area.
                    case TouchPhase.Moved:
                        // The finger moved significantly since the last frame, so indicate the update.
                        if (inputs_[touch.fingerId] == null)
                        {
                            StartInput(touch.fingerId, touch.tapCount, touch.position);
                        }
                        else
                        {
                            inputs_[touch.fingerId].moved_ = true;
                        }
                        break;
                    // After a move, each stationary frame re-checks the swipe distance so a held
                    // swipe can end without lifting.
                    case TouchPhase.Stationary:
                        if (inputs_[touch.fingerId] == null)
                        {
                            StartInput(touch.fingerId, touch.tapCount, touch.position);
                        }
                        else
                        {
                            if (inputs_[touch.fingerId].moved_)
                            {
								UpdateInput(touch.fingerId, touch.position);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Names are unique. A duplicate name is ignored, and the first area keeps its rect and
    /// callback.
    /// </summary>
    public void registerInputArea(string area_name, InputType type, Rect rect, InputCallback on_input)
    {
        // Check to see if we already have an area by this name.
        foreach (InputArea input_area in input_areas_)
        {
            if (input_area.Name == area_name)
            {
                return;
            }
        }

        // No existing area.  Make a new one.
        input_areas_.Add(new InputArea(area_name, type, rect, on_input));
    }

    public void registerInputArea<T>(string area_name, InputType type, Rect rect, InputCallback<T> on_input)
    {
        registerInputArea(area_name, type, rect, false, on_input);
    }

    public void registerInputArea<T>(string area_name, InputType type, Rect rect, bool inverted_dir, InputCallback<T> on_input)
    {
        // Check to see if we already have an area by this name.
        foreach (InputArea input_area in input_areas_)
        {
            if (input_area.Name == area_name)
            {
                return;
            }
        }

        // No existing area.  Make a new one.
        InputArea new_area = new InputArea(area_name, type, rect, on_input);
        new_area.InvertedDirection = inverted_dir;
        input_areas_.Add(new_area);
    }

    /// <summary>
    /// Returns right after `Remove`, so the list is not enumerated again after being changed.
    /// </summary>
    public void removeInputArea(string area_name)
    {
        foreach (InputArea input_area in input_areas_)
        {
            if (input_area.Name == area_name)
            {
                input_areas_.Remove(input_area);
                return;
            }
        }
    }

    public void clearAllInputAreas()
    {
        input_areas_.Clear();
    }

    /// <summary>
    /// All areas under the point share one `InputDescription` for this finger and add their type
    /// bits to it. If no area there handles `TAP` or `SWIPE`, the slot stays null and the release
    /// reports nothing.
    /// </summary>
    void StartInput(int input_id, int count, Vector2 position)
    {
        if (input_id >= inputs_.Length)
        {
            return;
        }

        foreach (InputArea area in input_areas_)
        {
            if (area.IsInside(position))
            {
                if (area.HandlesInputType(InputType.TAP))
                {
                    if (inputs_[input_id] == null)
                    {
                        inputs_[input_id] = new InputDescription(InputType.TAP, Time.time, position);
                    }
                    else
                    {
                        inputs_[input_id].AddInputType(InputType.TAP);
                    }

                    // Sent once for each tap area under the press, so overlapping areas each get
                    // `INPUT_START`.
                    area.ReportInput(InputMode.INPUT_START);
                }

                if (area.HandlesInputType(InputType.SWIPE))
                {
                    if (inputs_[input_id] == null)
                    {
                        inputs_[input_id] = new InputDescription(InputType.SWIPE, Time.time, position);
                    }
                    else
                    {
                        inputs_[input_id].AddInputType(InputType.SWIPE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called from `Update` only when the slot is non-null. Only the first swipe area containing
    /// the current point is checked, because of the `break`. Ending early clears the slot, so the
    /// later `Ended` phase finds null and does nothing.
    /// </summary>
    void UpdateInput(int input_id, Vector2 position)
    {
        if (input_id >= inputs_.Length || !inputs_[input_id].IsOfType(InputType.SWIPE))
        {
            return;
        }

        foreach (InputArea area in input_areas_)
        {
            if(area.HandlesInputType(InputType.SWIPE) && area.IsInside(position))
            {
                if(inputs_[input_id] != null)
                {
                    Vector2 start_pos = inputs_[input_id].StartPosition;
                    float dist = (position - start_pos).magnitude;
                    if (dist >= min_swipe_distance_)
                    {
                        EndInput(input_id, position);
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Areas are matched by start position, so a swipe that ends outside its area still counts.
    /// Each matching area reports on its own.
    /// </summary>
    void EndInput(int input_id, Vector2 position)
    {
        if(input_id >= inputs_.Length || inputs_[input_id] == null )
        {
            return;
        }

        foreach (InputArea area in input_areas_)
        {
            Vector2 start_pos = inputs_[input_id].StartPosition;
            if (area.IsInside(start_pos))
            {
                if(area.HandlesInputType(InputType.TAP) && inputs_[input_id].IsOfType(InputType.TAP))
                {
                    area.ReportInput(InputMode.INPUT_RELEASE);
                }

                if(area.HandlesInputType(InputType.SWIPE) && inputs_[input_id].IsOfType(InputType.SWIPE))
                {
                    float dist = (position - start_pos).magnitude;
                    if (dist >= min_swipe_distance_)
                    {
                        // Only x is compared. Example: start (500,300), end (420,310), threshold
                        // 54. The distance is about 80.6, so it reports `LEFT`, or `RIGHT` when
                        // inverted. A vertical swipe with equal x reports `LEFT`.
                        InputMode dir = ((area.InvertedDirection) ? (position.x > start_pos.x) : (position.x <= start_pos.x)) ? InputMode.LEFT : InputMode.RIGHT;
						area.ReportInput(dir);
                    }
                }
            }
        }

        // Clear out this input so we're ready for the next one.
        inputs_[input_id] = null;
    }

    /// <summary>
    /// Looks only at the first area with this name. It returns true with the current pointer
    /// position for the first active slot whose start lies in that area. It returns false at once
    /// if that slot's finger is no longer among the touches.
    /// </summary>
    public bool IsInputActive(string name, ref Vector2 current_pos)
    {
        for (int i = 0; i < input_areas_.Count; ++i)
        {
            if (input_areas_[i].Name == name)
            {
                for(int j = 0; j < inputs_.Length; ++j)
				{
					if(inputs_[j] != null && input_areas_[i].IsInside(inputs_[j].StartPosition))
					{
						if(Application.isEditor)
						{
							current_pos = Input.mousePosition;
						}
						else if(System.Array.Exists(Input.touches, t => t.fingerId == j))
						{
							current_pos = System.Array.Find(Input.touches, t => t.fingerId == j).position;
						}
						else
						{
							return false;
						}
						
						return true;
					}
				}
                break;
            }
        }

        return false;
    }
}
