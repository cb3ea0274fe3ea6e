// Stand-in for NGUI's NGUITools and BetterList (plug-in not available here).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // The first camera that renders the given layer.
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
        {
            if ((cam.cullingMask & (1 << layer)) != 0)
            {
                return cam;
            }
        }
        return null;
    }
}

[System.Serializable]
public class BetterList<T>
{
    List<T> items_ = new List<T>();

    public int size { get { return items_.Count; } }

    public T this[int i]
    {
        get { return items_[i]; }
        set { items_[i] = value; }
    }

    public void Add(T item) { items_.Add(item); }

    // As NGUI's: null when the list is empty.
    public T[] ToArray() { return items_.Count > 0 ? items_.ToArray() : null; }
}
