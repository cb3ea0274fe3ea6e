// Stand-in for Unity's MonoBehaviour: life-cycle messages found by name, and coroutines (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken_, live_, started_;

        public MonoBehaviour() { PlayerLoop.behaviours_.Add(this); }

        internal override void ResetClone()
        {
            awoken_ = live_ = started_ = false;
            PlayerLoop.behaviours_.Add(this);
        }

        internal override void OnEnabledChanged() { if (PlayerLoop.building_ == 0) Refresh(); }

        // Brings the life cycle in line with the object's state: Awake when first active, OnEnable/OnDisable on changes.
        internal void Refresh()
        {
            if (destroyed_ || game_object_ == null) return;
            if (!game_object_.activeInHierarchy) { Deactivate(); return; }
            if (!awoken_)
            {
                awoken_ = true;
                Call(this, "Awake");
                if (destroyed_ || !game_object_.activeInHierarchy) return;
            }
            if (enabled && !live_)
            {
                live_ = true;
                Call(this, "OnEnable");
            }
            else if (!enabled && live_)
            {
                live_ = false;
                Call(this, "OnDisable");
            }
        }
        internal void Deactivate()
        {
            PlayerLoop.StopCoroutines(this);
            if (!live_) return;
            live_ = false;
            Call(this, "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (destroyed_) return;
            Deactivate();
            if (awoken_) Call(this, "OnDestroy");
            base.DestroyNow();
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (game_object_ == null || !game_object_.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            PlayerLoop.coroutines_.Add(c);
            c.Advance();
            return c;
        }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods_ = new Dictionary<(Type, string), MethodInfo>();

        // The first instance method with that name, walking from the most derived type upward, any visibility.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods_.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { found = m; break; }
                if (found != null) break;
            }
            methods_[key] = found;
            return found;
        }

        static readonly string[] not_coroutines_ = { "Awake", "OnEnable", "OnDisable", "OnDestroy", "Update", "LateUpdate" };
        internal static void Call(Object target, string name) { Call(target, name, null); }
        internal static void Call(Object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
            }
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && target is MonoBehaviour mb && Array.IndexOf(not_coroutines_, name) < 0)
                    mb.StartCoroutine(e);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner_;
        readonly IEnumerator routine_;
        internal bool done_;
        internal int ready_step_;
        internal double resume_at_ = double.NegativeInfinity;
        internal object wait_;
        List<Coroutine> waiters_;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { owner_ = owner; routine_ = routine; }

        /// <summary>
        /// Only WaitForSeconds, Coroutine, WWW and AsyncOperation are waited on here. Any other
        /// yielded value, Unity's WaitForEndOfFrame included, resumes on the next step just as null
        /// does, whereas Unity resumes it at the end of the current frame.
        /// </summary>
        internal bool Ready()
        {
            if (done_ || PlayerLoop.step_ < ready_step_ || Time.time_ < resume_at_) return false;
            if (wait_ is Coroutine) return false;
            if (wait_ is WWW w) return w.isDone;
            if (wait_ is AsyncOperation a) return a.isDone;
            return true;
        }

        internal void Advance()
        {
            wait_ = null;
            resume_at_ = double.NegativeInfinity;
            bool more;
            try { more = routine_.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (done_) return;
            if (!more) { Finish(); return; }
            object y = routine_.Current;
            ready_step_ = PlayerLoop.step_ + 1;
            if (y is WaitForSeconds ws) resume_at_ = Time.time_ + ws.seconds_;
            else if (y is IEnumerator nested) y = owner_.StartCoroutine(nested);
            if (y is Coroutine child && !child.done_)
            {
                (child.waiters_ ??= new List<Coroutine>()).Add(this);
                wait_ = child;
            }
            else if (y is WWW || y is AsyncOperation) wait_ = y;
        }

        void Finish()
        {
            done_ = true;
            PlayerLoop.coroutines_.Remove(this);
            if (waiters_ == null) return;
            foreach (Coroutine w in waiters_)
                if (!w.done_ && w.wait_ == this && !w.owner_.destroyed_) w.Advance();
        }

        internal void Stop()
        {
            done_ = true;
            PlayerLoop.coroutines_.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds_;
        public WaitForSeconds(float seconds) { seconds_ = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, whereas Unity reports values in between while
        /// the operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
