// Stand-in for NGUI's UIButtonMessage (plug-in not available here).
using UnityEngine;

// On the NGUI event named by trigger, sends functionName(this gameObject) to target (or to its own object).
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnClick() { Send(Trigger.OnClick); }
    void OnDoubleClick() { Send(Trigger.OnDoubleClick); }
    void OnPress(bool isPressed) { Send(isPressed ? Trigger.OnPress : Trigger.OnRelease); }
    void OnHover(bool isOver) { Send(isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut); }

    void Send(Trigger happened)
    {
        if (happened != trigger || !enabled || string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject go = target != null ? target : gameObject;
        go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
