// Stand-in for Unity's AnimationCurve, Keyframe and Gradient: Hermite curve evaluation and colour gradients (engine not available here).
using System;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public int tangentMode;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; tangentMode = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keys_;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])keys_.Clone(); }
            set
            {
                keys_ = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Keyframe[] sorted = keys_;
                var order = new int[sorted.Length];
                for (int i = 0; i < order.Length; i++) order[i] = i;
                Array.Sort(order, (a, b) => sorted[a].time != sorted[b].time ? sorted[a].time.CompareTo(sorted[b].time) : a.CompareTo(b));
                keys_ = Array.ConvertAll(order, i => sorted[i]);
            }
        }
        public int length { get { return keys_.Length; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times give two keys with tangent 0 here, where Unity returns a
            // one-key curve at the start. Evaluate still gives valueStart at every time; only
            // length differs.
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // As in Linear, equal times leave two keys here rather than Unity's single key.
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public float Evaluate(float time)
        {
            int n = keys_.Length;
            if (n == 0) return 0f;
            if (n == 1) return keys_[0].value;
            float t0 = keys_[0].time, t1 = keys_[n - 1].time, span = t1 - t0;
            if (time < t0) time = Wrap(preWrapMode, time, t0, span);
            else if (time > t1) time = Wrap(postWrapMode, time, t0, span);
            if (time <= t0) return keys_[0].value;
            if (time >= t1) return keys_[n - 1].value;
            int i = 1;
            while (keys_[i].time < time) i++;
            Keyframe a = keys_[i - 1], b = keys_[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            // an infinite tangent makes the segment a step holding the left key's value up to the right key's time
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return time < b.time ? a.value : b.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        static float Wrap(WrapMode mode, float time, float t0, float span)
        {
            if (span <= 0f) return t0;
            if (mode == WrapMode.Loop) return t0 + Mathf.Repeat(time - t0, span);
            if (mode == WrapMode.PingPong) return t0 + Mathf.PingPong(time - t0, span);
            return time;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] color_keys_ = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alpha_keys_ = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])color_keys_.Clone(); }
            set { color_keys_ = (GradientColorKey[])value.Clone(); Array.Sort(color_keys_, (a, b) => a.time.CompareTo(b.time)); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])alpha_keys_.Clone(); }
            set { alpha_keys_ = (GradientAlphaKey[])value.Clone(); Array.Sort(alpha_keys_, (a, b) => a.time.CompareTo(b.time)); }
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = color_keys_.Length;
            if (n > 0)
            {
                if (time <= color_keys_[0].time) c = color_keys_[0].color;
                else if (time >= color_keys_[n - 1].time) c = color_keys_[n - 1].color;
                else
                {
                    int i = 1;
                    while (color_keys_[i].time < time) i++;
                    GradientColorKey a = color_keys_[i - 1], b = color_keys_[i];
                    float f = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
                    c = new Color(a.color.r + (b.color.r - a.color.r) * f, a.color.g + (b.color.g - a.color.g) * f, a.color.b + (b.color.b - a.color.b) * f);
                }
            }
            float alpha = 1f;
            int m = alpha_keys_.Length;
            if (m > 0)
            {
                if (time <= alpha_keys_[0].time) alpha = alpha_keys_[0].alpha;
                else if (time >= alpha_keys_[m - 1].time) alpha = alpha_keys_[m - 1].alpha;
                else
                {
                    int i = 1;
                    while (alpha_keys_[i].time < time) i++;
                    GradientAlphaKey a = alpha_keys_[i - 1], b = alpha_keys_[i];
                    float f = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
                    alpha = a.alpha + (b.alpha - a.alpha) * f;
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
