/*
 * Moves the player character and its camera into fixed end-of-race poses, and later lets them go.
 * setEndScene fades from black and turns off the camera controller and the spline follower, so
 * nothing keeps driving the two transforms. It then parents each transform to its pose with zero
 * local offset. resetEndScene turns both components back on and unparents the two transforms.
 */
using UnityEngine;

public class EndSceneSetup : ComponentSingleton<EndSceneSetup>
{
    public Transform end_camera_pose_;
    public Transform end_character_pose_;
    public void setEndScene()
    {
        CameraFade.StartAlphaFade(Color.black, true, 0.2f, 0.0f);
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.enabled = false;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.spline_follower_.enabled = false;
        // Parenting and then zeroing local rotation and position puts the character exactly on
        // end_character_pose_, wherever it was in the world before.
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.MyTransform.parent = end_character_pose_;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.MyTransform.localRotation = Quaternion.identity;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.MyTransform.localPosition = Vector3.zero;
        Camera cam = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.getTargetCam();
        cam.transform.parent = end_camera_pose_;
        cam.transform.localRotation = Quaternion.identity;
        cam.transform.localPosition = Vector3.zero;
    }

    public void resetEndScene()
    {
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.enabled = true;
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.spline_follower_.enabled = true;
        // Unparenting keeps the current world pose. Nothing here moves the character or the camera
        // back to where they were.
        ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.MyTransform.parent = null;

        Camera cam = ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.Cam.getTargetCam();
        cam.transform.parent = null;
    }
}
