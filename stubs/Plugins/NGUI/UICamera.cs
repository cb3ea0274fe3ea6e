// Stand-in for NGUI's UICamera (plug-in not available here).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static List<UICamera> active_ = new List<UICamera>();

    public LayerMask eventReceiverMask = -1;

    public Camera camera { get { return GetComponent<Camera>(); } }

    protected void OnEnable() { active_.Add(this); }
    protected void OnDisable() { active_.Remove(this); }

    // Host-facing: delivers an NGUI event to go when an active UICamera's mask takes go's layer (or there is no UICamera)
    // and go's collider, if it has one, is enabled.
    public static bool Notify(GameObject go, string funcName, object obj)
    {
        if (!Takes(go))
        {
            return false;
        }
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Host-facing: whether an input on go reaches it now (the test Notify makes before it delivers).
    public static bool Takes(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        active_.RemoveAll(cam => cam == null);
        if (active_.Count > 0 && !active_.Exists(cam => (cam.eventReceiverMask.value & (1 << go.layer)) != 0))
        {
            return false;
        }
        // a widget whose collider is disabled cannot be hit
        Collider collider = go.GetComponent<Collider>();
        return collider == null || collider.enabled;
    }
}
