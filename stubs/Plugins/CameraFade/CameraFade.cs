// Stand-in for the CameraFade script's full-screen fade (plug-in not available here): runs the alpha, draws nothing.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	static CameraFade instance_;

	Color color_;
	float alpha_;
	float target_;
	float duration_;
	float delay_;
	bool running_;

	// Fade in: from the colour (alpha 1) to clear; fade out: from clear to the colour. Waits delay, then takes duration (game time).
	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay)
	{
		if (instance_ == null)
		{
			instance_ = new GameObject("CameraFade").AddComponent<CameraFade>();
		}
		Debug.Log("CameraFade: fade " + (isFadeIn ? "in from " : "out to ") + color + " over " + duration + "s after " + delay + "s");
		instance_.color_ = color;
		instance_.alpha_ = isFadeIn ? 1f : 0f;
		instance_.target_ = isFadeIn ? 0f : 1f;
		instance_.duration_ = duration;
		instance_.delay_ = delay;
		instance_.running_ = true;
	}

	void Update()
	{
		if (!running_)
		{
			return;
		}
		if (delay_ > 0f)
		{
			delay_ -= Time.deltaTime;
			return;
		}
		float step = duration_ <= 0f ? 1f : Time.deltaTime / duration_;
		alpha_ = target_ > alpha_ ? System.Math.Min(target_, alpha_ + step) : System.Math.Max(target_, alpha_ - step);
		running_ = alpha_ != target_;
	}
}
