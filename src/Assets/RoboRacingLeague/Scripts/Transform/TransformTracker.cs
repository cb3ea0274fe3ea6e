/*
 * Measures how the transform's position, axes and Euler angles change per millisecond and feeds
 * those rates into damped filters. OnEnable snapshots the transform, computes zero rates and
 * resets the filters to them. Update then waits start_trace_delay_ seconds before running a
 * per-frame cycle of delta, damp and snapshot. An optional debug trace draws the path travelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransformTracker : CustomMonoBehaviour
{	
	public bool enable_position_trace_ = false;
	Stack<Vector3> position_trace_ = new Stack<Vector3>();
	
	Vector3 last_position_ = Vector3.zero;
	Vector3 last_forward_ = Vector3.zero;
	Vector3 last_up_ = Vector3.zero;
	Vector3 last_right_ = Vector3.zero;
	Vector3 last_euler_ = Vector3.zero;
	
	public float start_trace_delay_ = .33f;
	
	public Vector3 position_vel_ = Vector3.zero;
	public Vector3 forward_vel_ = Vector3.zero;
	public Vector3 up_vel_ = Vector3.zero;
	public Vector3 right_vel_ = Vector3.zero;
	public Vector3 euler_vel_ = Vector3.zero;
	
	public Vector3Damp damped_position_vel_ = new Vector3Damp();
	public Vector3Damp damped_forward_vel_ = new Vector3Damp();	
	public Vector3Damp damped_up_vel_ = new Vector3Damp();
	public Vector3Damp damped_right_vel_ = new Vector3Damp();
	public FloatDamp damped_euler_x_vel_ = new FloatDamp();
	public FloatDamp damped_euler_y_vel_ = new FloatDamp();
	public FloatDamp damped_euler_z_vel_ = new FloatDamp();
	
	float start_delay_timer_ = 1.0f;
	
	/// <summary>
	/// The snapshot comes first so the following deltas compare the transform with itself and the
	/// filters start from zero.
	/// </summary>
	void OnEnable(){
		setCurrentValues();
		setDeltaValues();
		resetDampValues();
		
		start_delay_timer_ = start_trace_delay_;
	}
	
	void Update(){
		// The snapshot is not refreshed during the delay, so the first rates afterwards cover all
		// motion since OnEnable divided by one frame's time.
		if(start_delay_timer_ > 0)
		{
			start_delay_timer_ -= Time.deltaTime;
			return;
		}

		// Deltas must read the previous snapshot before setCurrentValues overwrites it.
		setDeltaValues();
		updateDampValues();
		setCurrentValues();
			
		//debug stuffs
		if (enable_position_trace_) {
			// Adds one point per frame while tracing is enabled. Stack.ToArray returns the newest
			// point first, so segments run backwards along the path, with 0.5-unit cyan and white
			// ticks on either side.
			position_trace_.Push(MyTransform.position);
			
			Vector3[] trace_vecs = position_trace_.ToArray();
			Vector3 prev_vec = Vector3.zero;
			Vector3 cur_vec = Vector3.zero;
			for (int i = 0; i < trace_vecs.Length; ++i) {
				cur_vec = trace_vecs[i];
				if(i != 0){
					Debug.DrawLine(prev_vec, cur_vec, Color.yellow);
					Debug.DrawLine(prev_vec, prev_vec + Vector3.Cross(cur_vec - prev_vec, Vector3.up).normalized * 0.5f, Color.cyan);
					Debug.DrawLine(prev_vec, prev_vec - Vector3.Cross(cur_vec - prev_vec, Vector3.up).normalized * 0.5f, Color.white);
				}
				
				prev_vec = cur_vec;
			}
		}
	}
	
	void setDeltaValues(){
		// Time is in milliseconds, so 0.5 units moved in a 16 ms frame gives 0.03125 per ms. A
		// zero frame time, such as when time is paused, is replaced to avoid dividing by zero.
		float dt = Time.deltaTime*1000.0f;
		
		if(dt == 0){
			dt = 0.0001f;
		}
		
		position_vel_ = ( MyTransform.position 	- last_position_ )/dt;
		forward_vel_ = ( MyTransform.forward 	- last_forward_ ) / dt;
		up_vel_ 	= ( MyTransform.up	 		- last_up_ ) / dt;
		right_vel_ 	= ( MyTransform.right 		- last_right_ ) / dt;
		
		// eulers
		Vector3 new_euler = MyTransform.eulerAngles; 
		
		// DeltaAngle(current, previous) returns previous minus current, wrapped to ±180. A turn
		// from 350 to 10 degrees therefore yields −20, the opposite sign to the position deltas
		// above.
		euler_vel_.x = Mathf.DeltaAngle(new_euler.x, last_euler_.x) / dt;
		euler_vel_.y = Mathf.DeltaAngle(new_euler.y, last_euler_.y) / dt;
		euler_vel_.z = Mathf.DeltaAngle(new_euler.z, last_euler_.z) / dt;
	}
	
	void setCurrentValues(){
		last_position_ = MyTransform.position;
		last_forward_ = MyTransform.forward;
		last_up_ = MyTransform.up;
		last_right_ = MyTransform.right;
		last_euler_ = MyTransform.eulerAngles;
	}
	
	void resetDampValues(){
		damped_position_vel_.Reset(position_vel_);
		damped_forward_vel_.Reset(forward_vel_);
		damped_up_vel_.Reset(up_vel_);
		damped_right_vel_.Reset(right_vel_);
		
		damped_euler_x_vel_.Reset(euler_vel_.x);
		damped_euler_y_vel_.Reset(euler_vel_.y);
		damped_euler_z_vel_.Reset(euler_vel_.z);
	}
	
	void updateDampValues()
	{
		damped_position_vel_.Update(position_vel_);
		damped_forward_vel_.Update(forward_vel_);
		damped_up_vel_.Update(up_vel_);
		damped_right_vel_.Update(right_vel_);
		
		damped_euler_x_vel_.Update(euler_vel_.x);
		damped_euler_y_vel_.Update(euler_vel_.y);
		damped_euler_z_vel_.Update(euler_vel_.z);
	}
}
