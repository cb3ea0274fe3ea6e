// Stand-in for Unity's Object, Component, Behaviour and ScriptableObject, with Instantiate/Destroy (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int next_id_;
        internal static readonly List<Object> objects_ = new List<Object>();
        internal int id_;
        internal bool destroyed_;
        string name_ = "";

        public Object()
        {
            id_ = ++next_id_;
            objects_.Add(this);
        }

        public virtual string name { get { return name_; } set { name_ = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id_; }
        // Same object, or null once destroyed; consistent with GetHashCode.
        public override bool Equals(object other) { return ReferenceEquals(this, other) || other == null && destroyed_; }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed_; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return CloneObject(original, null, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        static Object CloneObject(Object original, Vector3? position, Quaternion rotation)
        {
            if (original is GameObject go) return CloneTree(go, position, rotation).root;
            if (original is Component comp) return CloneTree(comp.gameObject, position, rotation).Match(comp);
            // Objects other than GameObjects and Components, such as ScriptableObjects, are copied
            // shallowly here, so their arrays, lists and other reference fields stay shared with
            // the original. Unity gives the clone its own copies of serialized fields.
            Object c = (Object)original.MemberwiseClone();
            c.id_ = ++next_id_;
            c.destroyed_ = false;
            objects_.Add(c);
            c.name = original.name + "(Clone)";
            return c;
        }

        sealed class CloneMap
        {
            public readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            public GameObject root;
            public Object Match(Object o) { return map.TryGetValue(o, out Object c) ? c : null; }
        }

        static CloneMap CloneTree(GameObject original, Vector3? position, Quaternion rotation)
        {
            var m = new CloneMap();
            PlayerLoop.building_++;
            try
            {
                m.root = CloneNode(original, null, m);
                m.root.name = original.name + "(Clone)";
                if (position.HasValue)
                {
                    m.root.transform.local_position_ = position.Value;
                    m.root.transform.local_rotation_ = rotation;
                }
                foreach (var kv in m.map)
                    if (kv.Value is Component c && !(c is Transform))
                        RemapFields(c, m.map);
            }
            finally { PlayerLoop.building_--; }
            if (PlayerLoop.building_ == 0) PlayerLoop.RefreshTree(m.root);
            return m;
        }

        static GameObject CloneNode(GameObject src, Transform parent, CloneMap m)
        {
            var go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.activeSelf_ = src.activeSelf_;
            Transform st = src.transform, t = go.transform;
            t.parent_ = parent;
            if (parent != null) parent.children_.Add(t);
            t.local_position_ = st.local_position_;
            t.local_rotation_ = st.local_rotation_;
            t.local_scale_ = st.local_scale_;
            m.map[src] = go;
            m.map[st] = t;
            foreach (Component c in src.components_)
            {
                if (c is Transform) continue;
                // Every field is copied, private and non-serialized ones included. Unity copies
                // only serialized fields and leaves the others at their initial values.
                var k = (Component)c.MemberwiseClone();
                k.id_ = ++next_id_;
                k.destroyed_ = false;
                k.game_object_ = go;
                k.ResetClone();
                objects_.Add(k);
                go.components_.Add(k);
                m.map[c] = k;
            }
            foreach (Transform child in st.children_)
                CloneNode(child.gameObject, t, m);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fields_cache_ = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] UserFields(Type type)
        {
            if (fields_cache_.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            for (Type t = type; t != null && t.Assembly == typeof(Object).Assembly && t != typeof(Component); t = t.BaseType)
                if (t != typeof(Behaviour) && t != typeof(MonoBehaviour))
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fields_cache_[type] = list.ToArray();
        }

        // Arrays and lists get their own copies (Unity serialises them); references into the original tree go to the clones.
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            // Fields of other reference types, such as instances of serializable classes, keep
            // pointing at the original's objects in this stub. Unity copies serializable class
            // instances by value.
            foreach (FieldInfo f in UserFields(c.GetType()))
            {
                object v = f.GetValue(c);
                if (v == null) continue;
                if (v is Object o)
                {
                    if (map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                }
                else if (v is Array a)
                {
                    var copy = (Array)a.Clone();
                    if (a.Rank == 1)
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object n)) copy.SetValue(n, i);
                    f.SetValue(c, copy);
                }
                else if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var copy = (IList)Activator.CreateInstance(v.GetType(), v);
                    for (int i = 0; i < copy.Count; i++)
                        if (copy[i] is Object e && map.TryGetValue(e, out Object n)) copy[i] = n;
                    f.SetValue(c, copy);
                }
            }
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.pending_destroys_.Add(new KeyValuePair<Object, double>(obj, Time.time_ + t));
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }
        internal virtual void DestroyNow()
        {
            destroyed_ = true;
            objects_.Remove(this);
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var res = new List<Object>();
            foreach (Object o in objects_)
            {
                if (!type.IsInstanceOfType(o)) continue;
                if (o is GameObject g && !g.activeInHierarchy) continue;
                if (o is Component c && (c.game_object_ == null || !c.game_object_.activeInHierarchy)) continue;
                res.Add(o);
            }
            return res.ToArray();
        }
        internal static Object[] FindAll(Type type)
        {
            var res = new List<Object>();
            foreach (Object o in objects_) if (type.IsInstanceOfType(o)) res.Add(o);
            return res.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject game_object_;
        public GameObject gameObject { get { return game_object_; } }
        public Transform transform { get { return game_object_.transform; } }
        public override string name { get { return game_object_ != null ? game_object_.name : base.name; } set { if (game_object_ != null) game_object_.name = value; else base.name = value; } }
        internal virtual void ResetClone() { }
        public T GetComponent<T>() { return game_object_.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return game_object_.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return game_object_.GetComponentsInChildren<T>(false); }
        internal override void DestroyNow()
        {
            if (game_object_ != null) game_object_.components_.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;
        public bool enabled
        {
            get { return enabled_; }
            set { if (enabled_ == value) return; enabled_ = value; OnEnabledChanged(); }
        }
        internal virtual void OnEnabledChanged() { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            MonoBehaviour.Call(so, "Awake");
            MonoBehaviour.Call(so, "OnEnable");
            return so;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
