/*
 * Moves a camera each LateUpdate to a damped point behind this object and turns it toward a damped
 * look point, with both offsets taken in the object's rotated space. Field-of-view changes asked
 * for through setFovTarget are eased linearly in the same LateUpdate. The camera falls back to
 * Camera.main while none is assigned.
 */
using UnityEngine;

// Keeps the camera behind the skier, looking at it, and eases its field of view.
public class BasicFollowCam : CustomMonoBehaviour
{
	public Camera target_cam_;
	// camera place and look point, in the skier's space
	public Vector3 follow_offset_ = new Vector3(0.0f, 2.5f, -6.0f);
	public Vector3 look_offset_ = new Vector3(0.0f, 1.0f, 0.0f);

	public Vector3Damp damp_position_ = new Vector3Damp() { damp_t_ = 0.15f };
	public Vector3Damp damp_look_ = new Vector3Damp();

	float fov_start_ = 0.0f;
	float fov_target_ = 0.0f;
	float fov_time_ = 0.0f;
	float fov_elapsed_ = 0.0f;

	//---------------------------------------------------------------------
	public Camera getTargetCam()
	{
		if (!target_cam_)
		{
			target_cam_ = Camera.main;
		}
		return target_cam_;
	}

	//---------------------------------------------------------------------
	public float getFovTarget()
	{
		return fov_target_;
	}

	// Eases the field of view to fov over time seconds.
	public void setFovTarget(float fov, float time)
	{
		Camera cam = getTargetCam();
		// The ease starts from the camera's current field of view. With a time of 0 or less the
		// value is set at once, and LateUpdate's elapsed < time test then stays false, so it never
		// divides by zero.
		fov_start_ = cam ? cam.fieldOfView : fov;
		fov_target_ = fov;
		fov_time_ = time;
		fov_elapsed_ = 0.0f;
		if (cam && time <= 0.0f)
		{
			cam.fieldOfView = fov;
		}
	}

	//---------------------------------------------------------------------
	void OnEnable()
	{
		// Both damps restart at the current points, so an enabled camera does not sweep in from
		// where it last was.
		damp_position_.Reset(followPoint(follow_offset_));
		damp_look_.Reset(followPoint(look_offset_));
	}

	//---------------------------------------------------------------------
	void LateUpdate()
	{
		Camera cam = getTargetCam();
		if (!cam)
		{
			return;
		}
		Transform cam_transform = cam.transform;
		cam_transform.position = damp_position_.Update(followPoint(follow_offset_));
		cam_transform.LookAt(damp_look_.Update(followPoint(look_offset_)));

		if (fov_elapsed_ < fov_time_)
		{
			fov_elapsed_ += Time.deltaTime;
			// For example, going from 60 to 70 over 0.5 s gives 65 after 0.25 s. A last step past
			// the time still ends at 70, because Lerp clamps t to 1.
			cam.fieldOfView = Mathf.Lerp(fov_start_, fov_target_, fov_elapsed_ / fov_time_);
		}
	}

	//---------------------------------------------------------------------
	Vector3 followPoint(Vector3 offset)
	{
		// The offset turns with the object, so (0, 2.5, -6) always means 6 behind the skier and
		// 2.5 above.
		return MyTransform.position + MyTransform.rotation * offset;
	}
}
