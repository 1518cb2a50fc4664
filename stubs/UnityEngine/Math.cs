// Stand-in for the Unity engine: vectors, rotations and the other math types the game's scripts use.
using System;

namespace UnityEngine;

/// <summary>
/// Plain value types and static helpers with no engine behind them; vector Slerp, Euler angles and
/// LookRotation are all built on the quaternion functions further down.
/// </summary>
public enum Space { World, Self }

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public float magnitude => Mathf.Sqrt(x * x + y * y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public float this[int i]
    {
        get => i switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException("Invalid Vector3 index!") };
        set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
    }

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Mathf.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        return d.sqrMagnitude == 0 || (maxDistanceDelta >= 0 && d.sqrMagnitude <= maxDistanceDelta * maxDistanceDelta) ? target : current + d.normalized * maxDistanceDelta;
    }
    public static Vector3 Project(Vector3 v, Vector3 n) { float sq = n.sqrMagnitude; return sq < 1e-15f ? zero : n * (Dot(v, n) / sq); }
    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 planeNormal) => v - Project(v, planeNormal);
    // Spherical between the directions, linear between the lengths.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        if (a.sqrMagnitude < 1e-10f || b.sqrMagnitude < 1e-10f) return Lerp(a, b, t);
        return Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.FromToRotation(a, b), t) * a.normalized * Mathf.Lerp(a.magnitude, b.magnitude, t);
    }

    public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {   // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
        Vector3 u = new Vector3(q.x, q.y, q.z), c = Vector3.Cross(u, v);
        return v + c * (2 * q.w) + Vector3.Cross(u, c) * 2;
    }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        if (axis.sqrMagnitude < 1e-12f) return identity;
        axis = axis.normalized * Mathf.Sin(angle * Mathf.Deg2Rad / 2);
        return new Quaternion(axis.x, axis.y, axis.z, Mathf.Cos(angle * Mathf.Deg2Rad / 2));
    }
    // Unity's order: Z first, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public Vector3 eulerAngles
    {
        get
        {   // read off the rotation matrix of q = qy * qx * qz
            Quaternion q = normalized;
            double X = q.x, Y = q.y, Z = q.z, W = q.w, m10 = 2 * (X * Y + W * Z), m11 = 1 - 2 * (X * X + Z * Z), cx = Math.Sqrt(m10 * m10 + m11 * m11);
            float ex = Deg(Math.Atan2(2 * (W * X - Y * Z), cx)), ey, ez = 0;
            if (cx < 1e-5) ey = Deg(Math.Atan2(2 * (W * Y - X * Z), 1 - 2 * (Y * Y + Z * Z))); // gimbal lock: z folded into y
            else
            {   // z from what is left once y and x are undone: noise in y near gimbal lock cancels out
                ey = Deg(Math.Atan2(2 * (X * Z + W * Y), 1 - 2 * (X * X + Y * Y)));
                Quaternion r = AngleAxis(-ex, Vector3.right) * AngleAxis(-ey, Vector3.up) * q;
                ez = 2 * Deg(Math.Atan2(r.z, r.w));
            }
            return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
        }
        set => this = Euler(value);
    }
    static float Deg(double rad) => (float)(rad * 180 / Math.PI);
    static float Wrap(float a) { a = Mathf.Repeat(a, 360); return a >= 360 ? 0 : a; }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static float Angle(Quaternion a, Quaternion b)
    {
        float d = Math.Min(Math.Abs(Dot(a, b)), 1);
        return d > 0.999999f ? 0 : Mathf.Acos(d) * 2 * Mathf.Rad2Deg;
    }
    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        Vector3 f = from.normalized, t = to.normalized;
        if (f.sqrMagnitude == 0 || t.sqrMagnitude == 0) return identity;
        float d = Vector3.Dot(f, t);
        if (d < -0.999999f)
        {   // opposite: half turn about any perpendicular axis
            Vector3 axis = Vector3.Cross(Vector3.right, f);
            return AngleAxis(180, axis.sqrMagnitude > 1e-6f ? axis : Vector3.Cross(Vector3.up, f));
        }
        Vector3 c = Vector3.Cross(f, t);
        return new Quaternion(c.x, c.y, c.z, 1 + d).normalized;
    }
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {   // turn forward onto f, then twist about f so that up lies in the plane of f and upwards
        Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
        Quaternion q = FromToRotation(Vector3.forward, f);
        if (r.sqrMagnitude < 1e-12f) return q; // zero forward, or forward parallel to up
        Vector3 u0 = q * Vector3.up, u = Vector3.Cross(f, r);
        return AngleAxis(Mathf.Atan2(Vector3.Dot(Vector3.Cross(u0, u), f), Vector3.Dot(u0, u)) * Mathf.Rad2Deg, f) * q;
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
        float d = Dot(a, b), wa = 1 - t, wb = t;
        if (d < 0) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
        if (d < 0.9995f)
        {
            double th = Math.Acos(d), sn = Math.Sin(th);
            wa = (float)(Math.Sin((1 - t) * th) / sn); wb = (float)(Math.Sin(t * th) / sn);
        }
        return Mix(a, wa, b, wb);
    }
    static Quaternion Mix(Quaternion a, float wa, Quaternion b, float wb) => new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb).normalized;
    public Quaternion normalized { get { float m = Mathf.Sqrt(Dot(this, this)); return m < 1e-12f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }

    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => FormattableString.Invariant($"({x:F5}, {y:F5}, {z:F5}, {w:F5})");
}

public static class Mathf
{
    public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Epsilon = float.Epsilon;
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Tan(float f) => (float)Math.Tan(f);
    public static float Acos(float f) => (float)Math.Acos(f);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2 * t * t * t + 3 * t * t; return from + (to - from) * t; }
    public static float Floor(float f) => (float)Math.Floor(f);
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
    public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
}

public static class Random
{
    /// <summary>
    /// Unity seeds its generator from an arbitrary value such as the clock, so its sequence differs
    /// between runs unless InitState is called.
    /// </summary>
    static System.Random rng = new System.Random(0); // fixed default seed, so runs repeat
    public static void InitState(int seed) => rng = new System.Random(seed);
    public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1)); // 0..1 inclusive
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    public static float Range(float min, float max) => min + (max - min) * value;
    static float R => Range(-1f, 1f);
    public static Vector3 insideUnitSphere { get { while (true) { var v = new Vector3(R, R, R); if (v.sqrMagnitude <= 1) return v; } } }
    public static Vector2 insideUnitCircle { get { while (true) { Vector3 v = new Vector2(R, R); if (v.sqrMagnitude <= 1) return v; } } }
    public static Quaternion rotation
    {
        get
        {   // Shoemake's uniform sampling
            double u = value, a = Math.Sqrt(1 - u), b = Math.Sqrt(u), p = 2 * Math.PI * value, q = 2 * Math.PI * value;
            return new Quaternion((float)(a * Math.Sin(p)), (float)(a * Math.Cos(p)), (float)(b * Math.Sin(q)), (float)(b * Math.Cos(q)));
        }
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color blue => new Color(0, 0, 1);
    public static Color white => new Color(1, 1, 1);
    public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    public static Color magenta => new Color(1, 0, 1);
    public override bool Equals(object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
}

public struct Ray
{
    Vector3 dir;
    public Vector3 origin;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
    public Vector3 direction { get => dir; set => dir = value.normalized; }
    public Vector3 GetPoint(float distance) => origin + dir * distance;
}

public struct Plane
{
    public Vector3 normal;
    public float distance;
    public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
    public bool Raycast(Ray ray, out float enter)
    {
        float v = Vector3.Dot(ray.direction, normal);
        enter = Mathf.Approximately(v, 0) ? 0 : (-Vector3.Dot(ray.origin, normal) - distance) / v;
        return enter > 0;
    }
}

public struct Keyframe
{
    public float time, value, inTangent, outTangent;
    public Keyframe(float time, float value) : this(time, value, 0, 0) { }
    public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
}

public class AnimationCurve
{
    readonly Keyframe[] k;
    public AnimationCurve(params Keyframe[] keys)
    {
        k = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
        Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
    }
    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    // Cubic Hermite between the keys around time, with their tangents; clamped outside the keys.
    public float Evaluate(float time)
    {
        if (k.Length == 0) return 0;
        if (time <= k[0].time) return k[0].value;
        if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
        int i = 1;
        while (k[i].time < time) i++;
        Keyframe a = k[i - 1], b = k[i];
        float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
        return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * dt * b.inTangent;
    }
}
