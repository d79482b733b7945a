// Stand-in for Unity's engine (UnityEngine): plain physics without a solver. Colliders have world
// bounds; queries test those bounds; each fixed step moves bodies by their velocity (gravity added),
// rests them on the ground, turns hinge motors and sends collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A toy version of Unity's physics that registers colliders, bodies and hinges in static lists
    /// through Physics.Track. Its queries compare each collider's axis-aligned world bounds, not
    /// its real shape. Physics.Step is called with the time step. It turns motorized hinges first.
    /// Then it moves each live, non-kinematic body without a joint, stops it at the first solid
    /// bounds in its path, and rests it on the active terrain's interpolated height. Last, it
    /// compares trigger overlaps with the previous step to send enter and exit messages.
    /// Physics.Reset clears all of this state and restores the default gravity.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world axis-aligned box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Live { get { return enabled && !m_Destroyed && gameObject.activeInHierarchy; } }

        /// <summary>Colliders that take part in contacts and casts (wheels and terrain do not).</summary>
        internal virtual bool Solid { get { return true; } }

        protected static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 half = size * 0.5f;
            Bounds result = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                result.Encapsulate(t.TransformPoint(center + corner));
            }
            return result;
        }

        protected static float MaxScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return BoxBounds(transform, center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                float r = radius * MaxScale(transform);
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 axis = Vector3.zero;
                axis[direction] = Mathf.Max(0, height / 2 - radius);
                float r = radius * MaxScale(transform);
                Bounds result = new Bounds(transform.TransformPoint(center + axis), new Vector3(r, r, r) * 2);
                result.Encapsulate(new Bounds(transform.TransformPoint(center - axis), new Vector3(r, r, r) * 2));
                return result;
            }
        }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        /// <summary>
        /// Because this collider is not solid, the terrain surface never answers OverlapSphere,
        /// OverlapCapsule or sphere casts, and casts hit only its tree trunks. In Unity the terrain
        /// surface itself is hit by these queries.
        /// </summary>
        internal override bool Solid { get { return false; } }

        /// <summary>A trunk of 1 by 8 metres, scaled, for each tree instance of full size.</summary>
        internal IEnumerable<Bounds> TreeBounds()
        {
            if (terrainData == null)
            {
                return new Bounds[0];
            }
            return terrainData.treeInstances.Where(t => t.heightScale > 0.01f && t.widthScale > 0.01f).Select(t =>
            {
                Vector3 foot = transform.position + Vector3.Scale(terrainData.size, t.position);
                return new Bounds(foot + Vector3.up * 4 * t.heightScale, new Vector3(t.widthScale, 8 * t.heightScale, t.widthScale));
            });
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 size = terrainData == null ? Vector3.zero : terrainData.size;
                Bounds result = new Bounds();
                result.SetMinMax(transform.position, transform.position + size);
                return result;
            }
        }
    }

    public struct JointMotor
    {
        public float targetVelocity;
        public float force;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor = Vector3.zero;
        public Vector3 axis = Vector3.right;
    }

    /// <summary>The motor turns the joint's object about the hinge axis, through the anchor.</summary>
    public class HingeJoint : Joint
    {
        public bool useMotor;
        public bool useLimits;
        public JointMotor motor;
        public JointLimits limits;
        [SerializeField] private float m_Angle;

        public float angle { get { return m_Angle; } }

        internal void Step(float dt)
        {
            if (!useMotor)
            {
                return;
            }
            // The angle moves by exactly targetVelocity times dt, and motor.force is ignored. In
            // Unity the motor is a driven constraint, and its force limits how fast the joint
            // reaches the target velocity.
            float target = m_Angle + motor.targetVelocity * dt;
            if (useLimits)
            {
                target = Mathf.Clamp(target, Mathf.Min(limits.min, limits.max), Mathf.Max(limits.min, limits.max));
            }
            float delta = target - m_Angle;
            if (delta == 0)
            {
                return;
            }
            m_Angle = target;
            transform.RotateAround(transform.TransformPoint(anchor), transform.TransformDirection(axis), delta);
        }
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float force;
    }

    /// <summary>Stores its steering, torques and brake; it does not drive the body.</summary>
    public class WheelCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public float mass = 20;
        public float steerAngle;
        public float motorTorque;
        public float brakeTorque;

        internal override bool Solid { get { return false; } }

        private Vector3 Bottom
        {
            get { return transform.TransformPoint(center) - Vector3.up * (radius * MaxScale(transform) + suspensionDistance); }
        }

        public override Bounds bounds
        {
            get
            {
                float r = radius * MaxScale(transform);
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2);
            }
        }

        public bool isGrounded
        {
            get
            {
                WheelHit hit;
                return GetGroundHit(out hit);
            }
        }

        /// <summary>The collider under the wheel: another object's collider, else the terrain.</summary>
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            Vector3 bottom = Bottom;
            Vector3 centre = transform.TransformPoint(center);
            Rigidbody own = attachedRigidbody;
            foreach (Collider c in Physics.s_Colliders)
            {
                if (c.Live && c.Solid && !c.isTrigger && (own == null || c.attachedRigidbody != own))
                {
                    // A collider whose top lies between the wheel's lowest reach and its centre.
                    Bounds b = c.bounds;
                    if (bottom.x >= b.min.x && bottom.x <= b.max.x && bottom.z >= b.min.z && bottom.z <= b.max.z
                        && b.max.y >= bottom.y - 0.05f && b.max.y <= centre.y)
                    {
                        // The force of the hit stays zero here, unlike Unity, which reports the
                        // suspension force on the ground hit.
                        hit.collider = c;
                        hit.point = new Vector3(bottom.x, b.max.y, bottom.z);
                        hit.normal = Vector3.up;
                        return true;
                    }
                }
            }
            float ground = Physics.GroundHeight(bottom);
            Terrain terrain = Terrain.activeTerrain;
            TerrainCollider terrainCollider = terrain == null ? null : terrain.GetComponent<TerrainCollider>();
            if (terrainCollider != null && bottom.y <= ground + 0.05f)
            {
                hit.collider = terrainCollider;
                hit.point = new Vector3(bottom.x, ground, bottom.z);
                hit.normal = Vector3.up;
                return true;
            }
            return false;
        }

        /// <summary>Turns per minute that the body's speed along the wheel gives.</summary>
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null)
                {
                    return 0;
                }
                Vector3 wheelForward = Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;
                float speed = Vector3.Dot(body.GetPointVelocity(transform.TransformPoint(center)), wheelForward);
                return speed / (2 * Mathf.PI * radius * MaxScale(transform)) * 60;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        public float maxDepenetrationVelocity = 1e32f;
        public Vector3 centerOfMass = Vector3.zero;
        [NonSerialized] internal bool m_Grounded;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        private Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        internal IEnumerable<Collider> Colliders
        {
            get { return gameObject.GetComponentsInChildren<Collider>().Where(c => c.Live && c.attachedRigidbody == this); }
        }

        /// <summary>The moment of inertia about an axis, as for a solid box filling the body's bounds.</summary>
        private float Inertia(Vector3 axis)
        {
            Vector3 e = Bounds.extents;
            Vector3 a = axis.normalized;
            float inertia = mass / 3 * (a.x * a.x * (e.y * e.y + e.z * e.z) + a.y * a.y * (e.x * e.x + e.z * e.z) + a.z * a.z * (e.x * e.x + e.y * e.y));
            return Mathf.Max(inertia, 1e-6f);
        }

        internal Bounds Bounds
        {
            get
            {
                bool any = false;
                Bounds result = new Bounds(transform.position, Vector3.zero);
                foreach (Collider c in Colliders.Where(c => !(c is WheelCollider)))
                {
                    if (any)
                    {
                        result.Encapsulate(c.bounds);
                    }
                    else
                    {
                        result = c.bounds;
                        any = true;
                    }
                }
                return result;
            }
        }

        private static Vector3 Change(Vector3 amount, ForceMode mode, float inertia)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    return amount * Time.fixedDeltaTime / inertia;
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount / inertia;
                default:
                    return amount;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode, mass);
            }
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (!isKinematic)
            {
                // Torque is scaled by a box-shaped inertia taken from the body's bounds. Unity
                // uses the body's inertia tensor, which it computes from the collider shapes.
                angularVelocity += Change(torque, mode, Inertia(torque));
                if (angularVelocity.magnitude > maxAngularVelocity)
                {
                    angularVelocity = angularVelocity.normalized * maxAngularVelocity;
                }
            }
        }

        /// <summary>Pushes away from the explosion, weaker with distance, nothing beyond the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = worldCenterOfMass;
            Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
            float distance = Vector3.Distance(ClosestPointOnBounds(explosionPosition), explosionPosition);
            if (explosionRadius > 0 && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            Vector3 direction = (center - origin).normalized;
            AddForce(direction * explosionForce * falloff, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0, ForceMode.Force);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return Bounds.ClosestPoint(position); }

        internal Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }

    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        private const int AllLayers = -1;
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        internal static readonly List<HingeJoint> s_Hinges = new List<HingeJoint>();
        private static readonly HashSet<KeyValuePair<Collider, Collider>> s_Triggers = new HashSet<KeyValuePair<Collider, Collider>>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        internal static void Reset()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Hinges.Clear();
            s_Triggers.Clear();
            Terrain.s_Terrains.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        internal static void Track(Component component, bool add)
        {
            if (component is Collider)
            {
                Change(s_Colliders, (Collider)component, add);
            }
            if (component is Rigidbody)
            {
                Change(s_Bodies, (Rigidbody)component, add);
            }
            if (component is HingeJoint)
            {
                Change(s_Hinges, (HingeJoint)component, add);
            }
        }

        private static void Change<T>(List<T> list, T item, bool add)
        {
            if (add)
            {
                list.Add(item);
            }
            else
            {
                list.Remove(item);
            }
        }

        private static bool Queryable(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            return c.Live && c.Solid && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            // The test uses the collider's axis-aligned bounds, so the empty corners around a
            // sphere or a rotated box also count as overlapping. Unity tests the collider's real
            // shape.
            return s_Colliders.Where(c => Queryable(c, layerMask, query) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius)
        {
            return OverlapCapsule(point0, point1, radius, AllLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction query)
        {
            int steps = Mathf.Clamp(Mathf.CeilToInt(Vector3.Distance(point0, point1) / Mathf.Max(radius * 0.25f, 0.01f)), 1, 512);
            return s_Colliders.Where(c =>
            {
                if (!Queryable(c, layerMask, query))
                {
                    return false;
                }
                Bounds b = c.bounds;
                for (int i = 0; i <= steps; i++)
                {
                    if (b.SqrDistance(point0 + (point1 - point0) * ((float)i / steps)) <= radius * radius)
                    {
                        return true;
                    }
                }
                return false;
            }).ToArray();
        }

        /// <summary>Distance along the ray at which a sphere first touches the bounds, or -1.</summary>
        private static float Sweep(Vector3 origin, Vector3 direction, float radius, Bounds b, float maxDistance)
        {
            Vector3 lo = b.min - new Vector3(radius, radius, radius);
            Vector3 hi = b.max + new Vector3(radius, radius, radius);
            float tMin = 0;
            float tMax = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-8f)
                {
                    if (origin[axis] < lo[axis] || origin[axis] > hi[axis])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo[axis] - origin[axis]) / direction[axis];
                float t2 = (hi[axis] - origin[axis]) / direction[axis];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                {
                    return -1;
                }
            }
            return tMin;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in s_Colliders)
            {
                TerrainCollider terrain = c as TerrainCollider;
                if (terrain != null && c.Live && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    // A terrain is hit by the trees standing on it.
                    RaycastHit[] trees = terrain.TreeBounds().Select(b => Cast(origin, radius, direction, maxDistance, b, c))
                        .Where(h => h.collider != null).OrderBy(h => h.distance).Take(1).ToArray();
                    hits.AddRange(trees);
                }
                else if (Queryable(c, layerMask, query))
                {
                    RaycastHit hit = Cast(origin, radius, direction, maxDistance, c.bounds, c);
                    if (hit.collider != null)
                    {
                        hits.Add(hit);
                    }
                }
            }
            return hits.ToArray();
        }

        private static RaycastHit Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, Bounds b, Collider c)
        {
            // A sphere that starts inside a collider does not hit it.
            if (b.SqrDistance(origin) <= radius * radius)
            {
                return new RaycastHit();
            }
            float distance = Sweep(origin, direction, radius, b, maxDistance);
            if (distance < 0)
            {
                return new RaycastHit();
            }
            Vector3 center = origin + direction * distance;
            Vector3 point = b.ClosestPoint(center);
            return new RaycastHit { point = point, normal = (center - point).normalized, distance = distance, collider = c };
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            RaycastHit[] hits = SphereCastAll(origin, radius, direction, maxDistance, layerMask, query);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, query);
        }

        /// <summary>The active terrain's height under a point, else 0.</summary>
        internal static float GroundHeight(Vector3 position)
        {
            Terrain terrain = Terrain.activeTerrain;
            return terrain == null ? 0 : terrain.SampleHeight(position) + terrain.transform.position.y;
        }

        internal static void Step(float dt)
        {
            foreach (HingeJoint hinge in s_Hinges.ToList())
            {
                if (hinge.gameObject.activeInHierarchy)
                {
                    hinge.Step(dt);
                }
            }
            foreach (Rigidbody body in s_Bodies.ToList())
            {
                if (!body.m_Destroyed && !body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    // A body with any Joint is held still on every step. In Unity, jointed bodies
                    // keep being simulated and move within the joint's constraint.
                    if (body.GetComponent<Joint>() != null)
                    {
                        body.velocity = Vector3.zero;
                        body.angularVelocity = Vector3.zero;
                        continue;
                    }
                    Move(body, dt);
                }
            }
            UpdateTriggers();
        }

        private static void Move(Rigidbody body, float dt)
        {
            if (body.useGravity)
            {
                body.velocity += gravity * dt;
            }
            body.velocity *= Mathf.Max(0, 1 - body.drag * dt);
            body.angularVelocity *= Mathf.Max(0, 1 - body.angularDrag * dt);
            float spin = body.angularVelocity.magnitude;
            if (spin > 1e-6f)
            {
                // The body turns about its transform's origin. Unity turns a body about its centre
                // of mass.
                body.transform.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
            }

            List<Collider> own = body.Colliders.Where(c => c.Solid && !c.isTrigger).ToList();
            Vector3 move = body.velocity * dt;
            if (own.Count > 0 && move.sqrMagnitude > 0)
            {
                Bounds start = body.Bounds;
                float length = move.magnitude;
                Vector3 direction = move / length;
                Collider first = null;
                float firstDistance = float.MaxValue;
                foreach (Collider other in s_Colliders)
                {
                    if (!other.Live || !other.Solid || other.isTrigger || other.attachedRigidbody == body || own.Contains(other))
                    {
                        continue;
                    }
                    Bounds b = other.bounds;
                    // Touching when the step began: no new contact.
                    if (b.Intersects(start))
                    {
                        continue;
                    }
                    Bounds grown = new Bounds(b.center, b.size + start.size);
                    float distance = Sweep(start.center, direction, 0, grown, length);
                    if (distance >= 0 && distance < firstDistance)
                    {
                        firstDistance = distance;
                        first = other;
                    }
                }
                if (first != null)
                {
                    body.transform.position += direction * firstDistance;
                    // The body stops dead on contact, with no bounce or slide. Only
                    // OnCollisionEnter is ever sent. Unity's solver resolves the contact and also
                    // sends OnCollisionStay and OnCollisionExit.
                    body.velocity = Vector3.zero;
                    Collide(own[0], first);
                }
                else
                {
                    body.transform.position += move;
                }
            }
            else
            {
                body.transform.position += move;
            }

            Rest(body, dt);
        }

        private static void Rest(Rigidbody body, float dt)
        {
            if (body.m_Destroyed)
            {
                return;
            }
            Bounds bounds = body.Bounds;
            float ground = GroundHeight(bounds.center);
            bool wasGrounded = body.m_Grounded;
            body.m_Grounded = bounds.min.y <= ground + 1e-3f;
            if (!body.m_Grounded)
            {
                return;
            }
            body.transform.position += Vector3.up * (ground - bounds.min.y);
            Vector3 v = body.velocity;
            if (v.y < 0)
            {
                v.y = 0;
            }
            // Sliding on the ground always loses a fixed share of speed per second, while Unity
            // takes friction from the physic materials of the colliders.
            float friction = Mathf.Max(0, 1 - 2 * dt);
            v.x *= friction;
            v.z *= friction;
            body.velocity = v;
            Terrain terrain = Terrain.activeTerrain;
            TerrainCollider terrainCollider = terrain == null ? null : terrain.GetComponent<TerrainCollider>();
            Collider own = body.Colliders.FirstOrDefault(c => c.Solid && !c.isTrigger);
            if (!wasGrounded && terrainCollider != null && own != null && terrainCollider.Live)
            {
                Collide(own, terrainCollider);
            }
        }

        private static Collision MakeCollision(Collider other, Vector3 point)
        {
            Rigidbody otherBody = other.attachedRigidbody;
            // Each collision carries one contact, and its normal is always straight up, whereas
            // Unity reports the real surface normal of every contact point.
            return new Collision
            {
                collider = other,
                rigidbody = otherBody,
                gameObject = otherBody != null ? otherBody.gameObject : other.gameObject,
                contacts = new[] { new ContactPoint { point = point, normal = Vector3.up } }
            };
        }

        private static void Collide(Collider mover, Collider other)
        {
            Vector3 point = other.bounds.ClosestPoint(mover.bounds.center);
            SendBoth(mover, "OnCollisionEnter", MakeCollision(other, point));
            SendBoth(other, "OnCollisionEnter", MakeCollision(mover, point));
        }

        /// <summary>To the collider's object and, when another, to its body's object.</summary>
        private static void SendBoth(Collider target, string message, object argument)
        {
            if (target.m_Destroyed)
            {
                return;
            }
            GameObject go = target.gameObject;
            Rigidbody body = target.attachedRigidbody;
            Runtime.SendToObject(go, message, argument);
            if (body != null && body.gameObject != go)
            {
                Runtime.SendToObject(body.gameObject, message, argument);
            }
        }

        private static void UpdateTriggers()
        {
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            List<Collider> live = s_Colliders.Where(c => c.Live && c.Solid).ToList();
            foreach (Collider trigger in live.Where(c => c.isTrigger))
            {
                Bounds tb = trigger.bounds;
                Rigidbody tBody = trigger.attachedRigidbody;
                foreach (Collider other in live)
                {
                    if (other == trigger)
                    {
                        continue;
                    }
                    Rigidbody oBody = other.attachedRigidbody;
                    if ((tBody == null && oBody == null) || (tBody != null && tBody == oBody))
                    {
                        continue;
                    }
                    if (tb.Intersects(other.bounds))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(trigger, other));
                    }
                }
            }
            // Only enter and exit messages are sent. Unity also sends OnTriggerStay on each step
            // that a pair keeps overlapping.
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                if (!s_Triggers.Contains(pair))
                {
                    SendBoth(pair.Key, "OnTriggerEnter", pair.Value);
                    if (!pair.Value.isTrigger)
                    {
                        SendBoth(pair.Value, "OnTriggerEnter", pair.Key);
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_Triggers)
            {
                if (!now.Contains(pair) && !pair.Key.m_Destroyed && !pair.Value.m_Destroyed)
                {
                    SendBoth(pair.Key, "OnTriggerExit", pair.Value);
                    if (!pair.Value.isTrigger)
                    {
                        SendBoth(pair.Value, "OnTriggerExit", pair.Key);
                    }
                }
            }
            s_Triggers.Clear();
            s_Triggers.UnionWith(now);
        }
    }

    public class Terrain : Behaviour
    {
        internal static readonly List<Terrain> s_Terrains = new List<Terrain>();
        public TerrainData terrainData;

        public Terrain() { s_Terrains.Add(this); }

        public static Terrain activeTerrain
        {
            get { return s_Terrains.FirstOrDefault(t => t != null && t.isActiveAndEnabled); }
        }

        /// <summary>Height of the terrain under a world point, relative to the terrain's position.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return 0;
            }
            Vector3 local = worldPosition - transform.position;
            return terrainData.GetInterpolatedHeight(local.x / terrainData.size.x, local.z / terrainData.size.z);
        }
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public int prototypeIndex;
    }

    public class TreePrototype
    {
        public GameObject prefab;
    }

    /// <summary>A square height map (values 0..1 of size.y, indexed [z, x]) and the terrain's trees.</summary>
    public class TerrainData : Object
    {
        private float[,] m_Heights = new float[33, 33];
        public Vector3 size = new Vector3(100, 100, 100);
        public TreePrototype[] treePrototypes = new TreePrototype[0];
        private TreeInstance[] m_Trees = new TreeInstance[0];

        public int heightmapResolution
        {
            get { return m_Heights.GetLength(0); }
            // Any value becomes the new side length of the height map, and all heights restart at
            // zero. Unity instead clamps and rounds the resolution to a power of two plus one.
            set { m_Heights = new float[value, value]; }
        }

        public int heightmapWidth { get { return m_Heights.GetLength(1); } }
        public int heightmapHeight { get { return m_Heights.GetLength(0); } }

        public TreeInstance[] treeInstances
        {
            get { return (TreeInstance[])m_Trees.Clone(); }
            set { m_Trees = (TreeInstance[])value.Clone(); }
        }

        public int treeInstanceCount { get { return m_Trees.Length; } }
        public TreeInstance GetTreeInstance(int index) { return m_Trees[index]; }
        public void SetTreeInstance(int index, TreeInstance instance) { m_Trees[index] = instance; }

        private void CheckRegion(int xBase, int yBase, int width, int height)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > heightmapWidth || yBase + height > heightmapHeight)
            {
                throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
            }
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            CheckRegion(xBase, yBase, width, height);
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[y, x] = m_Heights[yBase + y, xBase + x];
                }
            }
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            CheckRegion(xBase, yBase, heights.GetLength(1), heights.GetLength(0));
            for (int y = 0; y < heights.GetLength(0); y++)
            {
                for (int x = 0; x < heights.GetLength(1); x++)
                {
                    m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
                }
            }
        }

        public float GetHeight(int x, int y)
        {
            x = Mathf.Clamp(x, 0, heightmapWidth - 1);
            y = Mathf.Clamp(y, 0, heightmapHeight - 1);
            return m_Heights[y, x] * size.y;
        }

        internal float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (heightmapWidth - 1);
            float fy = Mathf.Clamp01(y) * (heightmapHeight - 1);
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            int x1 = Mathf.Min(x0 + 1, heightmapWidth - 1);
            int y1 = Mathf.Min(y0 + 1, heightmapHeight - 1);
            float tx = fx - x0;
            float ty = fy - y0;
            float h = Mathf.Lerp(Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x1], tx), Mathf.Lerp(m_Heights[y1, x0], m_Heights[y1, x1], tx), ty);
            return h * size.y;
        }
    }
}
