// Stand-in for Unity's GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components_ = new List<Component>();
        internal bool activeSelf_ = true;
        Transform transform_;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform_ = new Transform();
            transform_.game_object_ = this;
            components_.Add(transform_);
        }

        public Transform transform { get { return transform_; } }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform_; t != null; t = t.parent_)
                    if (!t.game_object_.activeSelf_) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            // also under a parent that is being deactivated: what was enabled gets its OnDisable
            PlayerLoop.RefreshTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.game_object_ = this;
            components_.Add(c);
            if (c is MonoBehaviour mb && PlayerLoop.building_ == 0) mb.Refresh();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components_) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components_) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform_.children_)
            {
                if (!includeInactive && !child.game_object_.activeSelf_) continue;
                T found = child.game_object_.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var res = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, res, includeInactive);
            return res.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> res, bool includeInactive)
        {
            foreach (Component c in go.components_) if (c is T t) res.Add(t);
            foreach (Transform child in go.transform_.children_)
                if (includeInactive || child.game_object_.activeSelf_) Collect(child.game_object_, res, includeInactive);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // The options argument is ignored, so a message with no receiver passes silently even
            // where Unity would log an error for it.
            if (destroyed_ || !activeInHierarchy) return;
            foreach (Component c in components_.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed_) MonoBehaviour.Call(mb, methodName, value);
        }

        internal override void DestroyNow()
        {
            if (destroyed_) return;
            var all = new List<GameObject>();
            AllInTree(this, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components_.ToArray())
                    if (c is MonoBehaviour mb) mb.Deactivate();
            foreach (GameObject g in all)
                foreach (Component c in g.components_.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken_ && !mb.destroyed_) MonoBehaviour.Call(mb, "OnDestroy");
            if (transform_.parent_ != null) transform_.parent_.children_.Remove(transform_);
            transform_.parent_ = null;
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components_.ToArray())
                {
                    c.destroyed_ = true;
                    objects_.Remove(c);
                }
                g.destroyed_ = true;
                objects_.Remove(g);
            }
        }
        static void AllInTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform_.children_.ToArray()) AllInTree(child.game_object_, all);
        }
    }
}
