// Stand-in for Unity's player loop and Time: the host steps frames; Start, Update, coroutines, LateUpdate, destroys (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> pending_destroys_ = new List<KeyValuePair<Object, double>>();
        internal static int building_;
        internal static int step_;

        /// <summary>
        /// FixedUpdate is never sent, and fixedDeltaTime is only stored, unlike Unity, which runs
        /// FixedUpdate at that interval.
        /// </summary>
        public static void Step(float deltaTime)
        {
            step_++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time_ += Time.deltaTime;
            // Real time advances only by each step's delta here, not by the wall clock as
            // realtimeSinceStartup does in Unity.
            Time.realtime_ += deltaTime;
            behaviours_.RemoveAll(b => b.destroyed_);
            MonoBehaviour[] all = behaviours_.ToArray();
            foreach (MonoBehaviour b in all)
                if (b.live_ && !b.started_ && !b.destroyed_)
                {
                    b.started_ = true;
                    MonoBehaviour.Call(b, "Start");
                }
            foreach (MonoBehaviour b in all)
                if (b.live_ && b.started_ && !b.destroyed_) MonoBehaviour.Call(b, "Update");
            foreach (Coroutine c in coroutines_.ToArray())
                if (c.Ready() && !c.owner_.destroyed_) c.Advance();
            foreach (MonoBehaviour b in all)
                if (b.live_ && b.started_ && !b.destroyed_) MonoBehaviour.Call(b, "LateUpdate");
            while (true)
            {
                int i = pending_destroys_.FindIndex(p => p.Value <= Time.time_);
                if (i < 0) break;
                Object o = pending_destroys_[i].Key;
                pending_destroys_.RemoveAt(i);
                if (o) o.DestroyNow();
            }
            Input.EndFrame();
            Time.frameCount++;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines_.ToArray())
                if (c.owner_ == (object)owner) c.Stop();
        }

        // Runs the life cycle of every behaviour in the tree (parents first), after an activation change or a clone.
        internal static void RefreshTree(GameObject go)
        {
            if (building_ > 0) return;
            foreach (Component c in go.components_.ToArray())
                if (c is MonoBehaviour mb) mb.Refresh();
            foreach (Transform child in go.transform.children_.ToArray())
                if (child.game_object_.activeSelf_) RefreshTree(child.game_object_);
        }

        // Runs a scene builder; Awake/OnEnable of what it creates wait until it returns, then run in creation order.
        internal static void Build(System.Action builder)
        {
            building_++;
            try { builder(); }
            finally { building_--; }
            if (building_ > 0) return;
            foreach (MonoBehaviour b in behaviours_.ToArray()) b.Refresh();
        }
    }

    public static class Time
    {
        internal static double time_, realtime_;
        public static float time { get { return (float)time_; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)realtime_; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
