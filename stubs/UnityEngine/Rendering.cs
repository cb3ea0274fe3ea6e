// Stand-in for Unity's rendering, physics and effect classes: plain state holders that draw nothing (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static Color operator *(Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
        public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color c && this == c; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera tagged MainCamera, else the first active enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (!c.enabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        // The camera being rendered: nothing renders here, so none.
        public static Camera current { get { return null; } }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
            float h = l.z * TanHalfFov, w = h * aspect;
            return new Vector3((l.x / w + 1f) * 0.5f, (l.y / h + 1f) * 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = v.z * TanHalfFov, w = h * aspect;
            var l = new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public Color color = Color.white;
        public LightShadows shadows = LightShadows.None;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            foreach (Object o in Object.FindAll(typeof(Shader))) if (o.name == name) return (Shader)o;
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props_ = new Dictionary<string, object>();
        public Shader shader;
        public string[] shaderKeywords = new string[0];
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); shader = source.shader; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            props_.Clear();
            foreach (var kv in mat.props_) props_[kv.Key] = kv.Value;
            shaderKeywords = (string[])mat.shaderKeywords.Clone();
        }
        public void SetFloat(string n, float v) { props_[n] = v; }
        public float GetFloat(string n) { return props_.TryGetValue(n, out object v) && v is float f ? f : 0f; }
        public void SetColor(string n, Color v) { props_[n] = v; }
        public Color GetColor(string n) { return props_.TryGetValue(n, out object v) && v is Color c ? c : Color.white; }
        public void SetTexture(string n, Texture v) { props_[n] = v; }
        public Texture GetTexture(string n) { return props_.TryGetValue(n, out object v) ? v as Texture : null; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        internal byte[] image_bytes_;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
    }

    public sealed class Mesh : Object { }

    public sealed class TrailRenderer : Component { }

    public sealed class ParticleSystem : Component
    {
        bool playing_ = true;
        public bool enableEmission = true;
        public bool isPlaying { get { return playing_; } }
        public void Play() { playing_ = true; }
        public void Stop() { playing_ = false; }
        public void Clear() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class Rigidbody : Component { }

    public sealed class HingeJoint : Component { }
}
