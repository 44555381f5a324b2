// Stand-in for the Unity engine's value types and maths: Vector3, Quaternion, Color, Rect, Ray,
// RaycastHit, Mathf and Random, with the members that the game calls.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z = 0f)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public float magnitude => (float)Math.Sqrt(Dot(this, this));
    /// <summary>
    /// A zero vector gives NaN components here, whereas Unity returns the zero vector for a very
    /// small magnitude.
    /// </summary>
    public Vector3 normalized => this * (1f / magnitude);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public override string ToString() => "(" + Show(x) + ", " + Show(y) + ", " + Show(z) + ")";

    private static string Show(float f) => (Math.Round(f, 2) + 0.0).ToString("0.00");
}

public struct Quaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    /// <summary>
    /// Degrees about z, then x, then y, as in Unity.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => Axis(new Vector3(0f, 1f), y) * Axis(new Vector3(1f, 0f), x) * Axis(new Vector3(0f, 0f, 1f), z);

    private static Quaternion Axis(Vector3 axis, float degrees)
    {
        Vector3 v = axis * (float)Math.Sin(degrees * Mathf.Deg2Rad / 2f);
        return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(degrees * Mathf.Deg2Rad / 2f));
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1f)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1f, 1f, 1f);
    public static Color red => new Color(1f, 0f, 0f);
    public static Color green => new Color(0f, 1f, 0f);
    public static Color yellow => new Color(1f, 0.92f, 0.016f);

    public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);

    /// <summary>
    /// Prints only red, green and blue with two decimals, whereas Unity prints all four channels
    /// prefixed with RGBA; tests that compare colours through this string never compare alpha.
    /// </summary>
    public override string ToString() => "(" + r.ToString("0.00") + ", " + g.ToString("0.00") + ", " + b.ToString("0.00") + ")";
}

public struct Rect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public bool Contains(Vector3 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
}

public struct Ray
{
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}

public struct RaycastHit
{
    public float distance;
    public Collider collider;
    public Transform transform => collider.transform;
}

public static class Mathf
{
    public const float Deg2Rad = (float)(Math.PI / 180.0);

    public static float Sqrt(float f) => (float)Math.Sqrt(f);
}

public static class Random
{
    private static readonly System.Random _random = new System.Random();

    public static float value => (float)_random.NextDouble();

    /// <summary>
    /// NextDouble never reaches 1, so max is never returned, whereas Unity's float Range and value
    /// include max.
    /// </summary>
    public static float Range(float min, float max) => min + value * (max - min);

    public static int Range(int min, int max) => _random.Next(min, max);

    public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
    {
        float h = Range(hueMin, hueMax) * 6f, s = Range(saturationMin, saturationMax), v = Range(valueMin, valueMax);
        Func<float, float> channel = n => v - v * s * Math.Clamp(Math.Min((n + h) % 6f, 4f - (n + h) % 6f), 0f, 1f);
        return new Color(channel(5f), channel(3f), channel(1f));
    }
}
