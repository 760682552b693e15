// Stand-in for the Unity engine: vectors, colours, maths and the Inspector's attributes.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) {
      this.x = x;
      this.y = y;
      this.z = z;
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
  }

  // No rotation is kept.
  public struct Quaternion { }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
  }

  public static class Mathf {
    public static float Min(float a, float b) => Math.Min(a, b);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
  }

  public class RangeAttribute : Attribute {
    /// <summary>
    /// This stub drops min and max, unlike Unity's RangeAttribute, which keeps them as fields.
    /// </summary>
    public RangeAttribute(float min, float max) { }
  }

  public class HideInInspector : Attribute { }
}
