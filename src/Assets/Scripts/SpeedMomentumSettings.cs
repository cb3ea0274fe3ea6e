/*
 * Small data types: a spline sample pairing a spline with a time, and default rider and animation
 * speed ranges.
 */
using System;
using UnityEngine;


public class TrackedControlSample {

	private SimpleSpline spline_;
	private float time_;

	public TrackedControlSample(SimpleSpline spline, float time) {
		spline_ = spline;
		time_ = time;
	}

}




[System.Serializable]
public class SpeedMomentumSetting {
	public FloatRange rider_range_ = new FloatRange(3.0f, 8.0f);
	public FloatRange animation_range_ = new FloatRange(0.1f, 1.0f);
}
