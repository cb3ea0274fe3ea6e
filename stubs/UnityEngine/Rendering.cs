// Stand-in for Unity's rendering, physics and effect classes: plain state holders that draw nothing (engine not available here).
using System;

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
        /// <summary>
        /// Channels are compared exactly here, while Unity compares colours as Vector4s and treats
        /// nearly equal values as equal.
        /// </summary>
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
            // Unity returns null when no enabled camera is tagged MainCamera, while this stub
            // falls back to the first enabled camera.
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

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public string[] shaderKeywords = new string[0];
        public Material(Shader shader) { this.shader = shader; }
        // The scripts set no material property here; what there is to copy are the keywords.
        public void CopyPropertiesFromMaterial(Material mat) { shaderKeywords = (string[])mat.shaderKeywords.Clone(); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// The format and mipmap arguments are ignored and no pixel storage is made, while Unity
        /// allocates texture data in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
    }

    public sealed class Mesh : Object { }

    public sealed class TrailRenderer : Component { }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class Rigidbody : Component { }

    public sealed class HingeJoint : Component { }
}
