/*
 * Records the pointer's path in world space as a stack of timed samples. While the mouse button
 * (editor) or any touch (device) is held, each frame adds a sample if there is none yet or the
 * pointer is farther than `min_sample_distance_` from the newest sample. On the first frame after
 * release it adds the final position unless it matches the newest sample. Objects queued with
 * `addObjectAtNextLog` attach to the next sample taken. Setting `clear_input_` wipes the log on
 * the next `Update`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One sample: logger time, world position and an optional object.
/// </summary>
public class InputLog
{
    public float time_;
    public Vector3 position_ = Vector3.zero;
    public GameObject attached_object_;

    public InputLog(float time, Vector3 position, GameObject attached_object)
    {
        time_ = time;
        position_ = position;
        attached_object_ = attached_object;
    }
}
public class InputLogger : ComponentSingleton<InputLogger>
{
    /// <summary>
    /// Newest sample on top, so `Peek` is the most recent.
    /// </summary>
    public Stack<InputLog> logged_input_ = new Stack<InputLog>();
    /// <summary>
    /// Pending objects; the last one queued attaches first.
    /// </summary>
    public Stack<GameObject> add_to_log_ = new Stack<GameObject>();
    public bool clear_input_ = false;
    public bool draw_debug_ = false;
    public float min_sample_distance_ = 1f;
    /// <summary>
    /// Logger clock. It starts at 1 and grows by `Time.deltaTime` each frame, so it is not
    /// `Time.time`.
    /// </summary>
    float current_time_ = 1f;
    /// <summary>
    /// Fallback position when no touch exists, so the release frame reuses the last held point.
    /// </summary>
    Vector3 last_input_ = Vector3.zero;
    /// <summary>
    /// Lets the frame after release be told apart from idle frames.
    /// </summary>
    bool last_recived_input_;

    public bool HasSamples { get { return logged_input_.Count > 0; } }
    void Update()
    {
        if(clear_input_)
        {
            clearInput();
        }

        if(draw_debug_)
        {
            drawDebugInput();
        }

        bool hasRecivedInput = getHasRecivedInput();
        Vector3 input_position = getInputPosition();
        if(hasRecivedInput)
        {
            // Example with `min_sample_distance_` 1 and the newest sample at the origin: input at
            // (0.5,0,0) is skipped, and input at (1.5,0,0) is logged.
            bool sample_distance_ = HasSamples && Vector3.Distance(logged_input_.Peek().position_, input_position) > min_sample_distance_;

            if(!HasSamples || sample_distance_)
            { 
                addLog(input_position);
            }
        }
        else
        {
            // Fires only on the first frame after release, adding the last position unless
            // `VectorUtil.Compare` matches it to the newest sample.
            bool sample_distance_ = HasSamples && !hasRecivedInput && last_recived_input_ && !VectorUtil.Compare(logged_input_.Peek().position_ , input_position);
            if(sample_distance_)
            {
                addLog(input_position);
            }
        }
        // Advanced after sampling, so a sample carries this frame's time before the increment.
        current_time_ += Time.deltaTime;
        last_input_ = input_position;
        last_recived_input_ = hasRecivedInput;
    }

    /// <summary>
    /// Pops at most one pending object per sample.
    /// </summary>
    public void  addLog(Vector3 input)
    {
        if (add_to_log_.Count > 0)
        {
            logged_input_.Push(new InputLog(current_time_, input, add_to_log_.Pop()));
        }
        else
        {
            logged_input_.Push(new InputLog(current_time_, input, null));
        }
    }

    public bool getHasRecivedInput()
    {
        if(Application.isEditor)
        {
            return Input.GetMouseButton(0);
        }
        return Input.touchCount > 0;
    }

    /// <summary>
    /// Converts the screen point with `ScreenToWorldPoint`, passing the main camera's y position as
    /// the last argument to `Vec2ToVec3`. On device only touch 0 is used.
    /// </summary>
    public Vector3 getInputPosition()
    {
        if(Application.isEditor)
        {
            return Camera.main.ScreenToWorldPoint(VectorUtil.Vec2ToVec3(new Vector2(Input.mousePosition.x, Input.mousePosition.y),false, Camera.main.transform.position.y));
        }
        if (Input.touchCount == 0)
        {
            return last_input_;
        }
        return Camera.main.ScreenToWorldPoint(VectorUtil.Vec2ToVec3(Input.GetTouch(0).position,false,Camera.main.transform.position.y));
    }

    /// <summary>
    /// Resets the flag so the wipe happens only once per request.
    /// </summary>
    public void clearInput()
    {
        logged_input_ = new Stack<InputLog>();
        clear_input_ = false;
        add_to_log_.Clear();
    }

    /// <summary>
    /// `ToArray` lists newest first, so the blue lines run from newest to oldest sample.
    /// </summary>
    void drawDebugInput()
    {
        InputLog[] copy = logged_input_.ToArray();
        if (copy == null)
        {
            return;
        }

        Vector3 prev = Vector3.zero;
        for (int i = 0; i < copy.Length; ++i)
        {
            Vector3 v = copy[i].position_;
            if(i != 0)
            {
                Debug.DrawLine(prev, v, Color.blue);   
            }
            prev = v;
        }
    }

    public void  addObjectAtNextLog(GameObject obj)
    {
        add_to_log_.Push(obj);
    }
}
