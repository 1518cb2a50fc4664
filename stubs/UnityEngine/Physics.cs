// Stand-in for the Unity engine: plain physics (colliders as world boxes, queries, rigidbodies, contacts and triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Every collider is reduced to a world axis-aligned box, so rotation never tilts a shape and
/// capsules and meshes lose theirs, unlike Unity's true shapes; Simulate moves the bodies, pushes
/// moving ones out of other solid colliders along the shallowest axis, then sends the contact and
/// trigger messages.
/// </summary>
public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;

    // The rigidbody on this object or the nearest ancestor.
    public Rigidbody attachedRigidbody
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody rb && rb != null) return rb;
            return null;
        }
    }

    internal virtual Vector3 LocalCenter => Vector3.zero;
    internal virtual Vector3 LocalSize => Vector3.one;
    internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

    // World axis-aligned box: centre and half extents (rotation moves the centre only).
    internal void WorldBox(out Vector3 c, out Vector3 h)
    {
        Transform t = transform;
        Vector3 s = t.lossyScale, z = Vector3.Scale(LocalSize, s);
        c = t.position + t.rotation * Vector3.Scale(LocalCenter, s);
        h = new Vector3(MathF.Abs(z.x), MathF.Abs(z.y), MathF.Abs(z.z)) * 0.5f;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
    internal override Vector3 LocalCenter => center;
    internal override Vector3 LocalSize => size;
}

// Along Y, as a box of 2r x max(height, 2r) x 2r.
public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public float height = 2f;
    internal override Vector3 LocalCenter => center;
    internal override Vector3 LocalSize => new Vector3(2f * radius, MathF.Max(height, 2f * radius), 2f * radius);
}

// No mesh here: a unit cube scaled by its transform.
public class MeshCollider : Collider { }

public struct LayerMask
{
    static readonly Dictionary<string, int> layers = new Dictionary<string, int>
    { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
    static int nextLayer = 6;

    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };

    // Each name keeps one index for the whole process; a new name takes the next free one.
    public static int NameToLayer(string layerName)
    {
        if (string.IsNullOrEmpty(layerName)) return -1;
        lock (layers)
        {
            // Unity's NameToLayer gives -1 for any name not set up in the project's layers; here
            // an unknown name takes the next index from 6, and -1 comes only once 31 is used.
            if (!layers.TryGetValue(layerName, out int l))
            {
                if (nextLayer > 31) return -1;
                layers[layerName] = l = nextLayer++;
            }
            return l;
        }
    }
}

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point;
}

// The other side of a contact.
public class Collision
{
    public Collider collider { get; }
    public Rigidbody rigidbody { get; }
    public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    internal Collision(Collider other) { collider = other; rigidbody = other.attachedRigidbody; }
}

public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

public class Rigidbody : Component
{
    public float mass = 1f;
    public bool useGravity = true;
    public bool isKinematic;
    public bool freezeRotation;
    public Vector3 linearVelocity;
    public Vector3 angularVelocity; // radians per second
    public float linearDamping;
    public float angularDamping = 0.05f;

    // Pending for the next step: accelerations and velocity changes.
    internal Vector3 accel, deltaV, angAccel, deltaW;

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Add(ref accel, ref deltaV, force, MathF.Max(mass, 1e-7f), mode);
    public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Add(ref angAccel, ref deltaW, torque, Inertia(), mode);

    static void Add(ref Vector3 acc, ref Vector3 dv, Vector3 f, float m, ForceMode mode)
    {
        if (mode == ForceMode.Force || mode == ForceMode.Impulse) f /= m;
        if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acc += f; else dv += f;
    }

    // Scalar inertia of a solid box the size of the body's collider (a unit cube without one).
    float Inertia()
    {
        Vector3 h = new Vector3(0.5f, 0.5f, 0.5f);
        if (GetComponent<Collider>() is Collider c && c != null) c.WorldBox(out _, out h);
        return MathF.Max(MathF.Max(mass, 1e-7f) * 2f * Vector3.Dot(h, h) / 9f, 1e-7f);
    }
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

    const float Skin = 0.01f, MaxAngularSpeed = 50f;
    static readonly int[] ignored = new int[32]; // per layer, the layers it does not meet
    static List<Pair> contacts = new List<Pair>(), triggers = new List<Pair>(); // touching in the last step

    public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
    {
        if ((uint)layer1 > 31 || (uint)layer2 > 31) return;
        if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
        else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
    }

    public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1 & 31] & (1 << (layer2 & 31))) != 0;

    // Queries hit triggers too, as Unity's default.
    public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = default;
        Vector3 o = ray.origin, d = ray.direction.normalized, r = new Vector3(radius, radius, radius);
        bool found = false;
        foreach (var (c, bc, h) in Boxes(layerMask))
        {
            // A collider that the sphere already overlaps at the start is skipped, as Unity does.
            if (Distance(o, bc, h) <= radius || !RayBox(o, d, bc, h + r, out float t, out Vector3 n) || t > maxDistance) continue;
            maxDistance = t;
            found = true;
            hitInfo = new RaycastHit { collider = c, point = o + d * t - n * radius };
        }
        return found;
    }

    public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
    {
        var hits = new List<Collider>();
        foreach (var (c, bc, h) in Boxes(layerMask))
        {
            // The distance from the segment to the box is convex along it: ternary search.
            float D(float t) => Distance(point0 + (point1 - point0) * t, bc, h);
            float lo = 0f, hi = 1f;
            for (int k = 0; k < 40; k++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (D(m1) <= D(m2)) hi = m2; else lo = m1;
            }
            if (D((lo + hi) * 0.5f) <= radius) hits.Add(c);
        }
        return hits.ToArray();
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask)
    {
        foreach (var (_, bc, h) in Boxes(layerMask)) if (Distance(position, bc, h) <= radius) return true;
        return false;
    }

    static IEnumerable<(Collider, Vector3, Vector3)> Boxes(int mask)
    {
        foreach (Collider c in Colliders(out _))
        {
            if ((mask & (1 << (c.gameObject.layer & 31))) == 0) continue;
            c.WorldBox(out Vector3 bc, out Vector3 h);
            yield return (c, bc, h);
        }
    }

    // The live colliders, and the bodies on active objects.
    static List<Collider> Colliders(out List<Rigidbody> bodies)
    {
        var cols = new List<Collider>();
        bodies = new List<Rigidbody>();
        foreach (GameObject g in GameObject.all.ToArray())
        {
            if (g == null || !g.activeInHierarchy) continue;
            foreach (Component comp in g.components)
            {
                if (comp is Rigidbody rb && rb != null) bodies.Add(rb);
                else if (comp is Collider c && c.Live) cols.Add(c);
            }
        }
        return cols;
    }

    // One fixed step, after the FixedUpdate calls.
    internal static void Simulate(float dt)
    {
        List<Collider> cols = Colliders(out List<Rigidbody> bodies);

        // 1. Move the bodies.
        foreach (Rigidbody rb in bodies)
        {
            if (!rb.isKinematic)
            {
                Vector3 v = rb.linearVelocity + (rb.accel + (rb.useGravity ? gravity : Vector3.zero)) * dt + rb.deltaV;
                v *= 1f / (1f + rb.linearDamping * dt);
                Vector3 w = rb.angularVelocity + rb.angAccel * dt + rb.deltaW;
                w *= 1f / (1f + rb.angularDamping * dt);
                float speed = w.magnitude;
                if (speed > MaxAngularSpeed) { w *= MaxAngularSpeed / speed; speed = MaxAngularSpeed; }
                if (rb.freezeRotation) { w = Vector3.zero; speed = 0f; }
                rb.linearVelocity = v;
                rb.angularVelocity = w;
                rb.transform.position += v * dt;
                if (speed > 0f) rb.transform.Rotate(w / speed, speed * dt * (180f / MathF.PI), Space.World);
            }
            rb.accel = rb.deltaV = rb.angAccel = rb.deltaW = Vector3.zero;
        }

        int n = cols.Count;
        var owner = new Rigidbody[n];
        var cs = new Vector3[n];
        var hs = new Vector3[n];
        for (int i = 0; i < n; i++) { owner[i] = cols[i].attachedRigidbody; cols[i].WorldBox(out cs[i], out hs[i]); }

        // 2. Contacts: each moving body's solid colliders are pushed out of the other solid ones.
        var nowContacts = new List<Pair>();
        var entered = new List<Pair>();
        for (int i = 0; i < n; i++)
        {
            Rigidbody body = owner[i];
            if (body == null || body.isKinematic || cols[i].isTrigger) continue;
            for (int j = 0; j < n; j++)
            {
                if (j == i || cols[j].isTrigger || ReferenceEquals(owner[j], body) || !Meet(cols[i], cols[j])) continue;
                Vector3 o = Overlap(cs[i], hs[i], cs[j], hs[j]);
                if (Min(o) <= -Skin) continue;
                // No friction or bounce, unlike Unity's default material: the body moves out along
                // the axis of least overlap, so an overlap of (0.3, 0.1, 0.5) pushes it 0.1 along
                // y away from the other centre, and only its velocity into that face is cut.
                if (Min(o) > 0f)
                {
                    int a = o.x <= o.y && o.x <= o.z ? 0 : o.y <= o.z ? 1 : 2;
                    Vector3 dir = Axis(a, cs[i][a] >= cs[j][a] ? 1f : -1f), push = dir * o[a];
                    body.transform.position += push;
                    for (int k = 0; k < n; k++) if (ReferenceEquals(owner[k], body)) cs[k] += push;
                    float into = Vector3.Dot(body.linearVelocity, dir);
                    if (into < 0f) body.linearVelocity -= dir * into;
                }
                var p = new Pair(cols[i], cols[j]);
                if (Add(nowContacts, p) && !contacts.Contains(p)) entered.Add(p);
            }
        }
        contacts = nowContacts;

        // 3. Triggers: a body's collider against a trigger, or a body's trigger against another collider.
        List<Pair> before = triggers;
        triggers = new List<Pair>();
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n && owner[i] != null; j++)
                if (j != i && (cols[i].isTrigger || cols[j].isTrigger) && !ReferenceEquals(owner[j], owner[i])
                    && Meet(cols[i], cols[j]) && Min(Overlap(cs[i], hs[i], cs[j], hs[j])) >= 0f)
                    Add(triggers, new Pair(cols[i], cols[j]));

        // The messages, once all is worked out.
        foreach (Pair p in entered)
        {
            // Only OnCollisionEnter is sent; Unity also sends OnCollisionStay and OnCollisionExit,
            // and its Collision carries contact points and relative velocity, which this one
            // lacks.
            Send(p.a, "OnCollisionEnter", new Collision(p.b));
            Send(p.b, "OnCollisionEnter", new Collision(p.a));
        }
        foreach (Pair p in triggers)
        {
            if (!before.Contains(p)) Both(p, "OnTriggerEnter");
            Both(p, "OnTriggerStay");
        }
        foreach (Pair p in before) if (!triggers.Contains(p)) Both(p, "OnTriggerExit");
    }

    internal static void Reset()
    {
        contacts.Clear();
        triggers.Clear();
    }

    static void Both(Pair p, string message) { Send(p.a, message, p.b); Send(p.b, message, p.a); }

    // To the collider's object and its rigidbody's object, if alive and active.
    static void Send(Collider to, string message, object arg)
    {
        if (to == null || !to.gameObject.activeInHierarchy) return;
        GameObject g = to.gameObject;
        g.SendMessageToScripts(message, arg);
        Rigidbody rb = to.attachedRigidbody;
        if (rb != null && rb.gameObject != g) rb.gameObject.SendMessageToScripts(message, arg);
    }

    static bool Meet(Collider a, Collider b) => !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

    // Per axis, how deep two boxes overlap (negative: the gap).
    static Vector3 Overlap(Vector3 ca, Vector3 ha, Vector3 cb, Vector3 hb) => new Vector3(
        ha.x + hb.x - MathF.Abs(ca.x - cb.x), ha.y + hb.y - MathF.Abs(ca.y - cb.y), ha.z + hb.z - MathF.Abs(ca.z - cb.z));

    static float Distance(Vector3 p, Vector3 c, Vector3 h)
    {
        float x = MathF.Max(MathF.Abs(p.x - c.x) - h.x, 0f), y = MathF.Max(MathF.Abs(p.y - c.y) - h.y, 0f), z = MathF.Max(MathF.Abs(p.z - c.z) - h.z, 0f);
        return MathF.Sqrt(x * x + y * y + z * z);
    }

    // Slab test from outside the box: the entry distance and the face's normal.
    static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 h, out float t, out Vector3 normal)
    {
        float tMax = float.PositiveInfinity;
        t = 0f;
        normal = Vector3.zero;
        for (int i = 0; i < 3; i++)
        {
            float oi = o[i] - c[i], di = d[i], hi = h[i];
            if (MathF.Abs(di) < 1e-8f) { if (MathF.Abs(oi) > hi) return false; continue; }
            float t1 = (-hi - oi) / di, t2 = (hi - oi) / di, side = -1f;
            if (t1 > t2) { (t1, t2) = (t2, t1); side = 1f; }
            if (t1 > t) { t = t1; normal = Axis(i, side); }
            tMax = MathF.Min(tMax, t2);
            if (t > tMax) return false;
        }
        return t > 0f;
    }

    static float Min(Vector3 v) => MathF.Min(v.x, MathF.Min(v.y, v.z));
    static Vector3 Axis(int i, float s) => i == 0 ? new Vector3(s, 0f, 0f) : i == 1 ? new Vector3(0f, s, 0f) : new Vector3(0f, 0f, s);

    // Two colliders, either order (by reference: a destroyed collider stays itself).
    readonly struct Pair : IEquatable<Pair>
    {
        public readonly Collider a, b;
        public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
        public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
    }

    static bool Add(List<Pair> list, Pair p)
    {
        if (list.Contains(p)) return false;
        list.Add(p);
        return true;
    }
}
