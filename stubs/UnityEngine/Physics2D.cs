// Part of a plain stand-in for the Unity engine: 2D physics with axis-aligned boxes only (a circle, capsule or
// polygon counts by its bounds). Each fixed step moves the bodies, pushes dynamic ones out of solid colliders
// along the axis they moved in on, else (when moving into a dynamic body they touched last step) that contact's
// normal, else the shorter axis, and sends OnCollision/OnTrigger Enter/Stay/Exit 2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    public enum CapsuleDirection2D { Vertical, Horizontal }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    /// <summary>Layers by name: Unity's built-in ones and those the game names.</summary>
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider) { this.point = point; this.normal = normal; this.collider = collider; }
        public Vector2 point { get; }
        /// <summary>Points from the other collider toward this one.</summary>
        public Vector2 normal { get; }
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; }
    }

    public class Collision2D
    {
        internal Collider2D other;
        internal Rigidbody2D otherBody;
        internal ContactPoint2D[] points;
        public Collider2D collider => other;
        public GameObject gameObject => otherBody != null ? otherBody.gameObject : other.gameObject;
        public ContactPoint2D[] contacts => points;
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance) { this.collider = collider; this.point = point; this.distance = distance; }
        public Collider2D collider { get; }
        public Vector2 point { get; }
        public float distance { get; set; }
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var body = collider.FindBody();
                return body != null ? body.transform : collider.transform;
            }
        }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float drag { get; set; }
        public float mass { get; set; } = 1;
        public bool simulated { get; set; } = true;
        public bool useFullKinematicContacts { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public RigidbodyType2D bodyType
        {
            get => type;
            set { type = value; if (value == RigidbodyType2D.Static) velocity = Vector2.zero; }
        }
        public bool isKinematic { get => type == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position
        {
            get => transform.position;
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); hasLastEnd = false; }
        }

        [NonSerialized] Vector2 force, target, lastEnd;
        [NonSerialized] bool hasTarget, hasLastEnd, registered;
        [NonSerialized] internal Vector2 stepMove, stepVelocity;
        [NonSerialized] internal List<Collider2D> cols = new List<Collider2D>();

        /// <summary>Moves the body to the position during the next fixed step (a dynamic body's velocity is kept).</summary>
        public void MovePosition(Vector2 position) { target = position; hasTarget = true; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / Mass;
            else this.force += force;
        }

        internal float Mass => mass > 0 ? mass : 1;
        internal bool Live => registered && simulated && !destroyed && go.activeInHierarchy;
        internal bool Frozen(int axis) => (constraints & (axis == 0 ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.FreezePositionY)) != 0;

        internal override void Activate() { if (!registered) { registered = true; Physics2D.Register(Physics2D.bodies, this); } }
        internal override void Deactivate() { if (registered) { registered = false; Physics2D.bodies.RemoveAll(b => ReferenceEquals(b, this)); } }

        /// <summary>Works out this step's displacement; kinematic bodies move at once.</summary>
        internal void Integrate(float dt)
        {
            // Only position changes here. The transform is never rotated and there is no angular
            // velocity, so FreezeRotation has no effect. In Unity, contacts can spin a dynamic
            // body.
            Vector2 start = position, v = velocity, d;
            if (type == RigidbodyType2D.Static) d = Vector2.zero;
            else if (hasTarget) d = target - start;
            else
            {
                if (type == RigidbodyType2D.Dynamic)
                {
                    v += (Physics2D.gravity * gravityScale + force / Mass) * dt;
                    if (drag > 0) v *= 1f / (1f + drag * dt);
                }
                d = v * dt;
            }
            if (Frozen(0)) { v.x = 0; d.x = 0; }
            if (Frozen(1)) { v.y = 0; d.y = 0; }
            if (type != RigidbodyType2D.Static) velocity = v;
            force = Vector2.zero;
            hasTarget = false;
            stepMove = d;
            if (type == RigidbodyType2D.Kinematic) Translate(d);
            stepVelocity = type == RigidbodyType2D.Kinematic ? (start + d - (hasLastEnd ? lastEnd : start)) / dt : Vector2.zero;
        }

        internal void EndStep() { lastEnd = position; hasLastEnd = true; }

        internal void Translate(Vector2 d)
        {
            if (d.x == 0 && d.y == 0) return;
            var p = transform.position;
            transform.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Vector2 offset { get; set; }
        public Bounds bounds
        {
            get
            {
                var b = WorldBox();
                return new Bounds(new Vector3(b.cx, b.cy, transform.position.z), new Vector3(b.xMax - b.xMin, b.yMax - b.yMin, 0));
            }
        }

        [NonSerialized] internal Rigidbody2D body;
        [NonSerialized] internal Box box;

        internal virtual Vector2 LocalCenter => offset;
        internal virtual Vector2 ScaledSize(Vector3 s) => Vector2.zero;
        internal static Vector2 Scale(Vector2 size, Vector3 s) => new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y));

        internal Rigidbody2D FindBody() => go.GetComponentInParent<Rigidbody2D>();
        internal bool Live => !destroyed && isActiveAndEnabled;

        internal Box WorldBox()
        {
            var t = transform;
            Vector2 c = t.TransformPoint(LocalCenter);
            var size = ScaledSize(t.lossyScale);
            float a = t.eulerAngles.z * Mathf.Deg2Rad;
            // A circle's bounds do not turn with it.
            if (a != 0 && !(this is CircleCollider2D))
            {
                float cs = Mathf.Abs(Mathf.Cos(a)), sn = Mathf.Abs(Mathf.Sin(a));
                size = new Vector2(size.x * cs + size.y * sn, size.x * sn + size.y * cs);
            }
            return new Box(c, size);
        }

        internal override void OnEnabled() => Physics2D.Attach(this);
        internal override void OnDisabled() => Physics2D.Detach(this);

        /// <summary>The solid contacts of the last fixed step; normals point toward this collider.</summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = 0;
            foreach (var p in Physics2D.pairs)
            {
                if (n >= contacts.Length) break;
                if (p.trigger) continue;
                if (ReferenceEquals(p.a, this)) contacts[n++] = new ContactPoint2D(p.point, p.normal, p.b);
                else if (ReferenceEquals(p.b, this)) contacts[n++] = new ContactPoint2D(p.point, -p.normal, p.a);
            }
            return n;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            var me = WorldBox();
            int n = 0;
            foreach (var c in Physics2D.Queryable())
            {
                if (n >= results.Length) break;
                if (ReferenceEquals(c, this) || (c.isTrigger && !contactFilter.useTriggers)) continue;
                if (Box.Touching(me, c.WorldBox(), Physics2D.Eps)) results[n++] = c;
            }
            return n;
        }

        /// <summary>A ray from the collider's position; this collider is ignored.</summary>
        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity) =>
            Physics2D.Fill(Physics2D.Cast(transform.position, Vector2.zero, direction, distance, c => ReferenceEquals(c, this)), results);

        /// <summary>Sweeps this collider's box along the direction; this collider is ignored.</summary>
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            var me = WorldBox();
            return Physics2D.Fill(Physics2D.Cast(new Vector2(me.cx, me.cy), me.half, direction, distance, c => ReferenceEquals(c, this)), results);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        internal override Vector2 ScaledSize(Vector3 s) => Scale(size + Vector2.one * (2 * edgeRadius), s);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 ScaledSize(Vector3 s)
        {
            float d = 2 * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return new Vector2(d, d);
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public CapsuleDirection2D direction { get; set; }
        internal override Vector2 ScaledSize(Vector3 s) => Scale(size, s);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        (Vector2 min, Vector2 max) Extent()
        {
            if (points == null || points.Length == 0) return (Vector2.zero, Vector2.zero);
            Vector2 min = points[0], max = points[0];
            foreach (var p in points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
            return (min, max);
        }
        internal override Vector2 LocalCenter { get { var e = Extent(); return offset + (e.min + e.max) * 0.5f; } }
        internal override Vector2 ScaledSize(Vector3 s) { var e = Extent(); return Scale(e.max - e.min, s); }
    }

    /// <summary>Makes a collider with usedByEffector one-way: solid to dynamic bodies only for contacts whose normal
    /// lies within surfaceArc of its up (the transform's rotation plus rotationalOffset).</summary>
    public class PlatformEffector2D : Behaviour
    {
        /// <summary>
        /// This flag is stored but never read, and the one-way behaviour cannot be switched off. In
        /// Unity, useColliderMask limits the effector to the layers in its colliderMask, and
        /// useOneWay turns one-way behaviour on or off.
        /// </summary>
        public bool useColliderMask { get; set; } = true;
        public float rotationalOffset { get; set; }
        public float surfaceArc { get; set; } = 180;

        internal bool Allows(Vector2 normal)
        {
            if (surfaceArc >= 359.9f) return true;
            float a = (transform.eulerAngles.z + rotationalOffset) * Mathf.Deg2Rad;
            var up = new Vector2(-Mathf.Sin(a), Mathf.Cos(a));
            return Vector2.Dot(normal, up) > Mathf.Cos(surfaceArc * 0.5f * Mathf.Deg2Rad) + 1e-4f;
        }
    }

    internal struct Box
    {
        public float xMin, yMin, xMax, yMax;
        public Box(Vector2 center, Vector2 size)
        {
            xMin = center.x - size.x * 0.5f; xMax = center.x + size.x * 0.5f;
            yMin = center.y - size.y * 0.5f; yMax = center.y + size.y * 0.5f;
        }
        public float cx => (xMin + xMax) * 0.5f;
        public float cy => (yMin + yMax) * 0.5f;
        public float Center(int axis) => axis == 0 ? cx : cy;
        public Vector2 half => new Vector2((xMax - xMin) * 0.5f, (yMax - yMin) * 0.5f);
        public Box Shifted(float dx, float dy) => new Box { xMin = xMin + dx, xMax = xMax + dx, yMin = yMin + dy, yMax = yMax + dy };
        public Box Expanded(Vector2 h) => new Box { xMin = xMin - h.x, xMax = xMax + h.x, yMin = yMin - h.y, yMax = yMax + h.y };
        public Vector2 Clamp(Vector2 p) => new Vector2(Mathf.Clamp(p.x, xMin, xMax), Mathf.Clamp(p.y, yMin, yMax));
        public bool Contains(Vector2 p) => p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax;
        public static float OX(Box a, Box b) => Mathf.Min(a.xMax, b.xMax) - Mathf.Max(a.xMin, b.xMin);
        public static float OY(Box a, Box b) => Mathf.Min(a.yMax, b.yMax) - Mathf.Max(a.yMin, b.yMin);
        /// <summary>Overlapping, or apart by at most gap on an axis while overlapping on the other.</summary>
        public static bool Touching(Box a, Box b, float gap)
        {
            float ox = OX(a, b), oy = OY(a, b);
            return ox >= -gap && oy >= -gap && (ox > Physics2D.Eps || oy > Physics2D.Eps);
        }

        /// <summary>Slab test: the distance along a unit direction at which the ray enters (0 if it starts inside).</summary>
        public bool Ray(Vector2 o, Vector2 d, float max, out float t)
        {
            float tmin = 0, tmax = max;
            t = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], lo = axis == 0 ? xMin : yMin, hi = axis == 0 ? xMax : yMax;
                if (Mathf.Abs(da) < 1e-9f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        /// <summary>Overlap below this is float noise; solid contacts are kept up to ContactOffset apart.</summary>
        internal const float Eps = 1e-4f, ContactOffset = 0.01f;

        internal sealed class Pair
        {
            public Collider2D a, b;   // a created first
            public long key;
            public bool trigger, announced;
            public Vector2 normal, point;   // normal points from b toward a
        }

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static List<Pair> pairs = new List<Pair>();
        static Dictionary<long, Pair> pairMap = new Dictionary<long, Pair>();
        /// <summary>Body collider and one-way platform pairs that pass through until they stop overlapping.</summary>
        static readonly Dictionary<long, (Collider2D, Collider2D)> passing = new Dictionary<long, (Collider2D, Collider2D)>();
        static bool hooked;

        static long Key(Collider2D x, Collider2D y)
        {
            int i = x.GetInstanceID(), j = y.GetInstanceID();
            return i < j ? ((long)i << 32) | (uint)j : ((long)j << 32) | (uint)i;
        }

        /// <summary>Keeps the list in creation order.</summary>
        internal static void Register<T>(List<T> list, T item) where T : Object
        {
            if (!hooked) { hooked = true; Engine.PhysicsStep += Step; }
            int id = item.GetInstanceID(), i = list.Count;
            while (i > 0 && list[i - 1].GetInstanceID() > id) i--;
            list.Insert(i, item);
        }

        internal static void Attach(Collider2D c) { if (!colliders.Exists(x => ReferenceEquals(x, c))) Register(colliders, c); }

        /// <summary>A collider turned off or gone: its contacts end at once, with Exit messages (as callbacksOnDisable,
        /// also to the scripts of an object that has just gone inactive).</summary>
        internal static void Detach(Collider2D c)
        {
            colliders.RemoveAll(x => ReferenceEquals(x, c));
            foreach (var k in passing.Where(e => ReferenceEquals(e.Value.Item1, c) || ReferenceEquals(e.Value.Item2, c)).Select(e => e.Key).ToList()) passing.Remove(k);
            var gone = pairs.Where(p => ReferenceEquals(p.a, c) || ReferenceEquals(p.b, c)).ToList();
            foreach (var p in gone) { pairs.Remove(p); pairMap.Remove(p.key); }
            detaching = true;
            try { foreach (var p in gone) if (p.announced && !ReferenceEquals(p, entering)) Announce(p, "Exit"); }
            finally { detaching = false; }
        }

        static bool detaching;
        /// <summary>The pair whose Enter or Stay is being sent: both bodies get it, then Exit if a handler ended it.</summary>
        static Pair entering;

        static RigidbodyType2D TypeOf(Collider2D c) => c.body != null ? c.body.bodyType : RigidbodyType2D.Static;

        /// <summary>0: no contact, 1: trigger, 2: collision.</summary>
        static int Kind(Collider2D a, Collider2D b)
        {
            // Layers are never checked, so colliders on any two layers can touch. In Unity, the
            // layer collision matrix or Physics2D.IgnoreLayerCollision can turn such contacts off.
            if (a.body != null && ReferenceEquals(a.body, b.body)) return 0;
            RigidbodyType2D ta = TypeOf(a), tb = TypeOf(b);
            if (ta == RigidbodyType2D.Static && tb == RigidbodyType2D.Static) return 0;
            if (a.isTrigger || b.isTrigger) return 1;
            if (ta == RigidbodyType2D.Dynamic || tb == RigidbodyType2D.Dynamic) return 2;
            if ((ta == RigidbodyType2D.Kinematic && a.body.useFullKinematicContacts) || (tb == RigidbodyType2D.Kinematic && b.body.useFullKinematicContacts)) return 2;
            return 0;
        }

        static PlatformEffector2D OneWay(Collider2D c)
        {
            if (!c.usedByEffector) return null;
            var e = c.GetComponent<PlatformEffector2D>();
            return e != null && e.isActiveAndEnabled ? e : null;
        }

        static void Step(float dt)
        {
            var live = bodies.Where(b => b.Live).ToList();
            foreach (var b in live) b.cols.Clear();
            var cols = new List<Collider2D>();
            foreach (var c in colliders.ToArray())
            {
                if (!c.Live) continue;
                c.body = c.FindBody();
                if (c.body != null && !c.body.Live) continue;
                c.body?.cols.Add(c);
                cols.Add(c);
            }
            foreach (var b in live) b.Integrate(dt);
            foreach (var c in cols) c.box = c.WorldBox();

            // Dynamic bodies move along y, then x, each time pushed out of what they ran into.
            foreach (var b in live)
            {
                if (b.bodyType != RigidbodyType2D.Dynamic || !b.Live) continue;
                var d = b.stepMove;
                Shift(b, new Vector2(0, d.y));
                Resolve(b, cols, 1, d.y);
                Shift(b, new Vector2(d.x, 0));
                Resolve(b, cols, 0, d.x);
            }
            foreach (var b in live) b.EndStep();

            FindContacts(cols);
        }

        static void Shift(Rigidbody2D b, Vector2 d)
        {
            if (d.x == 0 && d.y == 0) return;
            b.Translate(d);
            foreach (var c in b.cols) c.box = c.box.Shifted(d.x, d.y);
        }

        static void Resolve(Rigidbody2D b, List<Collider2D> cols, int axis, float move)
        {
            foreach (var c in b.cols)
            {
                if (c.isTrigger) continue;
                foreach (var o in cols)
                {
                    if (o.isTrigger || ReferenceEquals(o.body, b)) continue;
                    Box cb = c.box, ob = o.box;
                    float ox = Box.OX(cb, ob), oy = Box.OY(cb, ob);
                    if (ox <= Eps || oy <= Eps) continue;
                    int ax; float sign;
                    float before = axis == 0 ? Box.OX(cb.Shifted(-move, 0), ob) : Box.OY(cb.Shifted(0, -move), ob);
                    if (move != 0 && before <= Eps) { ax = axis; sign = move > 0 ? -1 : 1; }   // ran into it
                    else if (TypeOf(o) == RigidbodyType2D.Dynamic && pairMap.TryGetValue(Key(c, o), out var last) && !last.trigger &&
                             (ReferenceEquals(last.a, c) ? last.normal : -last.normal) is var ln && Vector2.Dot(b.velocity - o.body.velocity, ln) < 0)
                    { ax = ln.x != 0 ? 0 : 1; sign = ln[ax]; }   // moving into a dynamic body it touched last step: out along that contact
                    else { ax = ox < oy ? 0 : 1; sign = cb.Center(ax) >= ob.Center(ax) ? 1 : -1; }
                    var n = ax == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                    var effector = OneWay(o);
                    if (effector != null)
                    {
                        long k = Key(c, o);
                        if (passing.ContainsKey(k)) continue;
                        if (!effector.Allows(n)) { passing[k] = (c, o); continue; }
                    }
                    Push(b, o.body, n, ax == 0 ? ox : oy, ax);
                }
            }
        }

        /// <summary>Separates b (and a dynamic other, by mass) and removes the velocity into the contact.</summary>
        static void Push(Rigidbody2D b, Rigidbody2D o, Vector2 n, float depth, int ax)
        {
            // Contacts are perfectly inelastic and frictionless: only the velocity along the
            // normal changes, and sharedMaterial is never read. Unity applies friction and
            // bounciness from the physics material, and uses default friction even when no
            // material is set.
            bool oDynamic = o != null && o.bodyType == RigidbodyType2D.Dynamic;
            bool canB = !b.Frozen(ax), canO = oDynamic && !o.Frozen(ax);
            if (!canB && !canO) return;
            float mb = b.Mass, mo = canO ? o.Mass : 0;
            float shareB = canB ? (canO ? mo / (mb + mo) : 1) : 0;
            Shift(b, n * (depth * shareB));
            if (canO) Shift(o, n * (-depth * (1 - shareB)));
            Vector2 vb = b.velocity, vo = o == null ? Vector2.zero : oDynamic ? o.velocity : o.stepVelocity;
            if (Vector2.Dot(vb - vo, n) >= 0) return;
            if (canB && canO) { float common = (mb * vb[ax] + mo * vo[ax]) / (mb + mo); vb[ax] = common; vo[ax] = common; o.velocity = vo; }
            else if (canB) vb[ax] = vo[ax];
            else { vo[ax] = vb[ax]; o.velocity = vo; }
            b.velocity = vb;
        }

        static void FindContacts(List<Collider2D> cols)
        {
            var found = new List<Pair>();
            for (int i = 0; i < cols.Count; i++)
            {
                var x = cols[i];
                if (TypeOf(x) == RigidbodyType2D.Static) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    var y = cols[j];
                    if (j == i || (j < i && TypeOf(y) != RigidbodyType2D.Static)) continue;
                    int kind = Kind(x, y);
                    if (kind == 0) continue;
                    var (a, b) = x.GetInstanceID() < y.GetInstanceID() ? (x, y) : (y, x);
                    Box A = a.box, B = b.box;
                    if (!Box.Touching(A, B, kind == 1 ? Eps : ContactOffset)) continue;
                    var p = new Pair { a = a, b = b, key = Key(a, b), trigger = kind == 1 };
                    if (!p.trigger)
                    {
                        float ox = Box.OX(A, B), oy = Box.OY(A, B);
                        int ax = ox < oy ? 0 : 1;
                        float sign = A.Center(ax) >= B.Center(ax) ? 1 : -1;
                        if (ax == 0)
                        {
                            p.normal = new Vector2(sign, 0);
                            p.point = new Vector2(sign > 0 ? (A.xMin + B.xMax) * 0.5f : (A.xMax + B.xMin) * 0.5f, (Mathf.Max(A.yMin, B.yMin) + Mathf.Min(A.yMax, B.yMax)) * 0.5f);
                        }
                        else
                        {
                            p.normal = new Vector2(0, sign);
                            p.point = new Vector2((Mathf.Max(A.xMin, B.xMin) + Mathf.Min(A.xMax, B.xMax)) * 0.5f, sign > 0 ? (A.yMin + B.yMax) * 0.5f : (A.yMax + B.yMin) * 0.5f);
                        }
                        if (passing.ContainsKey(p.key)) continue;
                        var ea = OneWay(a);
                        var eb = OneWay(b);
                        if ((eb != null && TypeOf(a) == RigidbodyType2D.Dynamic && !eb.Allows(p.normal)) || (ea != null && TypeOf(b) == RigidbodyType2D.Dynamic && !ea.Allows(-p.normal))) continue;
                    }
                    found.Add(p);
                }
            }

            foreach (var e in passing.ToList())
            {
                var (c, o) = e.Value;
                if (!cols.Exists(q => ReferenceEquals(q, c)) || !cols.Exists(q => ReferenceEquals(q, o)) ||
                    Box.OX(c.box, o.box) <= Eps || Box.OY(c.box, o.box) <= Eps)
                    passing.Remove(e.Key);
            }

            var old = pairs;
            var oldMap = pairMap;
            pairs = found;
            pairMap = found.ToDictionary(p => p.key);
            foreach (var p in found)
                if (oldMap.TryGetValue(p.key, out var q) && q.trigger == p.trigger) p.announced = q.announced;
            foreach (var p in old)
                if (p.announced && (!pairMap.TryGetValue(p.key, out var q) || q.trigger != p.trigger)) Announce(p, "Exit");
            foreach (var p in found.ToArray())
            {
                if (p.announced) Announce(p, "Stay");
                else { p.announced = true; Announce(p, "Enter"); }
            }
        }

        static bool Current(Pair p) => pairMap.TryGetValue(p.key, out var q) && ReferenceEquals(q, p);

        static void Announce(Pair p, string phase)
        {
            bool exit = phase == "Exit";
            string message = (p.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            if (!exit && !Current(p)) return;
            if (!exit) entering = p;
            Notify(p.a, message, p.trigger ? p.b : (object)Collide(p.b, p.point, p.normal, exit));
            Notify(p.b, message, p.trigger ? p.a : (object)Collide(p.a, p.point, -p.normal, exit));
            if (exit) return;
            entering = null;
            if (!Current(p)) { detaching = true; try { Announce(p, "Exit"); } finally { detaching = false; } }
        }

        /// <summary>
        /// Each contact carries a single point at the middle of the shared edge. Unity can report
        /// two points for a box lying flat on another box.
        /// </summary>
        static Collision2D Collide(Collider2D other, Vector2 point, Vector2 normal, bool exit) => new Collision2D
        {
            other = other,
            otherBody = other.body,
            points = exit ? new ContactPoint2D[0] : new[] { new ContactPoint2D(point, normal, other) },
        };

        /// <summary>To the scripts on the collider's object, and on its body's object when that is another.</summary>
        static void Notify(Collider2D self, string message, object arg)
        {
            Send(self.gameObject, message, arg);
            var body = self.body;
            if (body != null && body.gameObject != self.gameObject) Send(body.gameObject, message, arg);
        }

        static void Send(GameObject g, string message, object arg)
        {
            if (g == null || (!g.activeInHierarchy && !detaching)) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Send(mb, message, arg);
        }

        // Queries: triggers included, the "Ignore Raycast" layer left out, positions as the transforms are now.

        internal static IEnumerable<Collider2D> Queryable()
        {
            foreach (var c in colliders.ToArray())
            {
                if (!c.Live || c.gameObject.layer == 2) continue;
                var body = c.FindBody();
                if (body == null || body.simulated) yield return c;
            }
        }

        /// <summary>A box of the given half size swept from origin (a ray when zero); a zero direction tests the origin.</summary>
        internal static RaycastHit2D[] Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, Func<Collider2D, bool> skip)
        {
            bool still = direction.sqrMagnitude < 1e-12f;
            var dir = still ? Vector2.zero : direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Queryable())
            {
                if (skip != null && skip(c)) continue;
                var box = c.WorldBox();
                // A swept box that only touches a collider (as a body resting on it does) slides along it.
                var grown = box.Expanded(half == Vector2.zero ? half : half - new Vector2(Eps, Eps));
                float t = 0;
                if (still ? !grown.Contains(origin) : !grown.Ray(origin, dir, distance, out t)) continue;
                hits.Add(new RaycastHit2D(c, box.Clamp(origin + dir * t), t));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static int Fill(RaycastHit2D[] hits, RaycastHit2D[] results)
        {
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            var hits = Cast(origin, Vector2.zero, direction, distance, null);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity) =>
            Cast(origin, Vector2.zero, direction, distance, null);

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) =>
            Cast(start, Vector2.zero, end - start, (end - start).magnitude, null);

        /// <summary>The box turned by angle counts by its bounds.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity)
        {
            float a = angle * Mathf.Deg2Rad, cs = Mathf.Abs(Mathf.Cos(a)), sn = Mathf.Abs(Mathf.Sin(a));
            float w = Mathf.Abs(size.x), h = Mathf.Abs(size.y);
            var half = new Vector2(w * cs + h * sn, w * sn + h * cs) * 0.5f;
            return Cast(origin, half, direction, distance, null);
        }
    }
}
