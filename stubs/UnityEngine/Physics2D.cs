// Stand-in for Unity's Physics2D: gravity, ray/box casts and point tests against axis-aligned collider boxes on the given
// layers, and a fixed step that moves Rigidbody2Ds, pushes dynamic bodies out of static colliders and sends the trigger and
// collision messages (enter/stay/exit) for overlapping pairs in which at least one collider has a body.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static float minPenetrationForPenalty { get; set; } = 0.01f;

        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static Physics2D()
        {
            EngineLoop.Resetting += () => { gravity = new Vector2(0f, -9.81f); minPenetrationForPenalty = 0.01f; ignored.Clear(); contacts.Clear(); };
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        static List<Collider2D> Active(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in Active(layerMask))
            {
                var b = c.bounds;
                if (point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y) return c;
            }
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, Vector2.zero, direction, distance, layerMask);

        // The box is swept without rotation: `angle` is ignored.
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, size, direction, distance, layerMask);

        // Sweeps a box (a point when size is zero) along the direction: a ray against each box grown by half the size.
        static RaycastHit2D Cast(Vector2 o, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            var d = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = distance;
            foreach (var c in Active(layerMask))
            {
                var b = c.bounds;
                Vector2 min = (Vector2)b.min - size * 0.5f, max = (Vector2)b.max + size * 0.5f;
                if (RayBox(o, d, min, max, bestT, out float t) && (best.collider == null || t < bestT))
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = c, distance = t, point = o + d * t };
                }
            }
            return best;
        }

        static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, float maxT, out float t)
        {
            float t0 = 0f, t1 = maxT;
            t = 0f;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
                if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, b = (hi - oi) / di;
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            t = t0;
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.isKinematic) body.velocity += gravity * (body.gravityScale * dt);
                var tr = body.transform;
                tr.position += (Vector3)(body.velocity * dt);
                if (body.angularVelocity != 0f) tr.Rotate(new Vector3(0f, 0f, body.angularVelocity * dt));
            }

            var cols = Active(~0);
            int n = cols.Count;
            var bounds = new Bounds[n];
            var bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++) { bounds[i] = cols[i].bounds; var r = cols[i].attachedRigidbody; bodies[i] = r ? r : null; }

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var events = new List<(Collider2D a, Collider2D b, bool trigger, string phase, Vector2 point)>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n && bodies[i] is not null; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (j == i || (rb is not null && j < i) || ReferenceEquals(ra, rb) || ignored.Contains((a, b))) continue;
                    Bounds ba = bounds[i], bb = bounds[j];
                    float ox = Math.Min(ba.max.x, bb.max.x) - Math.Max(ba.min.x, bb.min.x);
                    float oy = Math.Min(ba.max.y, bb.max.y) - Math.Max(ba.min.y, bb.min.y);
                    if (ox <= 0f || oy <= 0f) continue;

                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = !ra.isKinematic, dynB = rb is not null && !rb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    var key = contacts.ContainsKey((b, a)) ? (b, a) : (a, b);
                    now[key] = trigger;
                    var point = new Vector2(Math.Max(ba.min.x, bb.min.x) + ox / 2, Math.Max(ba.min.y, bb.min.y) + oy / 2);
                    events.Add((key.Item1, key.Item2, trigger, contacts.ContainsKey(key) ? "Stay" : "Enter", point));
                    // Only a dynamic body meeting a static or kinematic collider is separated
                    // here, so two overlapping dynamic bodies still get their collision messages
                    // but stay overlapped, unlike Unity, which pushes both apart.
                    if (!trigger && dynA != dynB) PushOut(dynA ? ra : rb, dynA ? ba : bb, dynA ? bb : ba, ox, oy);
                }

            foreach (var pair in contacts)
                if (!now.ContainsKey(pair.Key)) events.Add((pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", Vector2.zero));
            contacts = now;

            foreach (var e in events)
            {
                Notify(e.a, e.b, e.trigger, e.phase, e.point);
                Notify(e.b, e.a, e.trigger, e.phase, e.point);
            }
        }

        // Moves the dynamic body out along the axis of least overlap and stops its motion into the other collider.
        static void PushOut(Rigidbody2D body, Bounds mine, Bounds other, float ox, float oy)
        {
            var v = body.velocity;
            Vector3 shift;
            if (ox < oy)
            {
                float s = mine.center.x < other.center.x ? -1f : 1f;
                shift = new Vector3(s * ox, 0f);
                if (v.x * s < 0f) v.x = 0f;
            }
            else
            {
                float s = mine.center.y < other.center.y ? -1f : 1f;
                shift = new Vector3(0f, s * oy);
                if (v.y * s < 0f) v.y = 0f;
            }
            body.transform.position += shift;
            body.velocity = v;
        }

        // Unity sends the message to the collider's object and, when the collider belongs to a body on another object, there too.
        static void Notify(Collider2D self, Collider2D other, bool trigger, string phase, Vector2 point)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (!trigger)
                arg = new Collision2D { collider = other, rigidbody = other ? other.attachedRigidbody : null, contacts = new[] { new ContactPoint2D { point = point } } };
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            EngineMessages.SendToDisabledToo(self.gameObject, method, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy) EngineMessages.SendToDisabledToo(body.gameObject, method, arg);
        }
    }
}
