// Unity engine stand-in (plain stand-in): value types, math helpers and attributes.

using System;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0f);
        }

        public override string ToString() {
            // Prints floats with default formatting, unlike Unity, which rounds each to one
            // decimal place.
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString() {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public static Color grey {
            get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
        }

        public static Color Lerp(Color a, Color b, float t) {
            // t is not clamped here, unlike Unity, whose Color.Lerp clamps it to 0..1; from a = 0
            // to b = 1, t = 2 gives 2 here.
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf {
        public static int Clamp(int value, int min, int max) {
            return Math.Clamp(value, min, max);
        }

        public static float Clamp(float value, float min, float max) {
            return Math.Clamp(value, min, max);
        }

        public static int Max(int a, int b) {
            return Math.Max(a, b);
        }

        public static int FloorToInt(float f) {
            return (int)Math.Floor(f);
        }

        public static int CeilToInt(float f) {
            return (int)Math.Ceiling(f);
        }

        public static float InverseLerp(float a, float b, float value) {
            return a == b ? 0f : Clamp((value - a) / (b - a), 0f, 1f);
        }
    }

    public struct Bounds {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) {
            this.center = center;
            this.size = size;
        }

        public bool Intersects(Bounds other) {
            return Math.Abs(center.x - other.center.x) * 2f <= size.x + other.size.x
                && Math.Abs(center.y - other.center.y) * 2f <= size.y + other.size.y
                && Math.Abs(center.z - other.center.z) * 2f <= size.z + other.size.z;
        }
    }

    public struct AnimatorStateInfo {
        public float length;
    }

    public enum KeyCode {
        Escape
    }

    public class HideInInspector : Attribute {
    }

    public class ContextMenu : Attribute {
        /// <summary>
        /// The item name is dropped, unlike Unity, which keeps it as the menu item path.
        /// </summary>
        public ContextMenu(string itemName) {
        }
    }
}

namespace UnityEngine.UI {
}

namespace UnityEngine.EventSystems {
}
