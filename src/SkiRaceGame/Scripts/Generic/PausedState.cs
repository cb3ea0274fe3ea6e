/*
 * Pauses the game for as long as this component is enabled. Update holds time scale at zero every
 * frame. The UI camera's culling and event masks are swapped for paused ones on enable and put
 * back on disable.
 */
using UnityEngine;

public class PausedState : CustomMonoBehaviour {

    public UICamera ui_cam_;
    public LayerMask paused_render_mask_;
    private LayerMask unpaused_render_mask_;
    public LayerMask uicam_event_mask_;
    private LayerMask unpause_uicam_event_mask_;

    void Update()
    {
        Time.timeScale = 0;
    }

    void OnEnable()
    {
        // The current masks are saved before they are overwritten, so OnDisable can restore them.
        unpaused_render_mask_ = ui_cam_.camera.cullingMask;
        unpause_uicam_event_mask_ = ui_cam_.eventReceiverMask;

        ui_cam_.camera.cullingMask = paused_render_mask_;
        ui_cam_.eventReceiverMask = uicam_event_mask_;
    }

    void OnDisable()
    {
        Time.timeScale = 1;
        ui_cam_.camera.cullingMask = unpaused_render_mask_;
        ui_cam_.eventReceiverMask = unpause_uicam_event_mask_;
    }
}
