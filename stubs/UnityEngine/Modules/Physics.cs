// Stand-in for UnityEngine's physics modules: a body that is not kinematic moves by its velocity (forces add to it, drag slows it; no gravity,
// there is no ground) and sends OnTriggerEnter when it comes to overlap another collider, either being a trigger, then OnTriggerStay each step
// while they overlap; a 2D body moves the same way, without triggers; a raycast hits the active box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public float mass = 1f;
        public float drag;
        public Vector3 velocity;
        [NonSerialized] List<Collider> allTouching = new List<Collider>();

        public void AddForce(Vector3 _force, ForceMode _mode = ForceMode.Force)
        {
            float perMass = _mode == ForceMode.Force || _mode == ForceMode.Impulse ? 1f / mass : 1f;
            velocity += _force * perMass * (_mode == ForceMode.Force || _mode == ForceMode.Acceleration ? Time.deltaTime : 1f);
        }

        /// <summary>
        /// Does nothing, so bodies here never turn.
        /// </summary>
        public void AddTorque(Vector3 _torque, ForceMode _mode = ForceMode.Force) { }

        /// <summary>
        /// Runs once a frame on Time.deltaTime rather than on Unity's fixed physics step, so motion
        /// follows the frame rate.
        /// </summary>
        void Update()
        {
            if (isKinematic) return;
            velocity *= Mathf.Clamp01(1f - drag * Time.deltaTime);
            transform.position += velocity * Time.deltaTime;
            foreach (Collider mine in gameObject.allComponents.OfType<Collider>().ToArray())
            {
                foreach (Collider other in Object.FindObjectsOfType<Collider>())
                {
                    if (other.gameObject == gameObject) continue;
                    Bounds a = mine.bounds, b = other.bounds;
                    Vector3 gap = a.center - b.center, reach = (a.size + b.size) * 0.5f;
                    bool isTouching = (mine.isTrigger || other.isTrigger) && Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y && Math.Abs(gap.z) < reach.z;
                    if (!isTouching)
                    {
                        // Parting sends nothing; no OnTriggerExit is raised, unlike Unity.
                        allTouching.Remove(other);
                        continue;
                    }
                    string message = allTouching.Contains(other) ? "OnTriggerStay" : "OnTriggerEnter";
                    if (message == "OnTriggerEnter") allTouching.Add(other);
                    foreach (Component c in gameObject.allComponents.ToArray()) UnityHost.Call(c, message, other);
                    foreach (Component c in other.gameObject.allComponents.ToArray()) UnityHost.Call(c, message, mine);
                }
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public float drag;
        public Vector2 velocity;

        /// <summary>
        /// The force is not divided by a mass, while Unity divides it by the body's mass.
        /// </summary>
        public void AddForce(Vector2 _force, ForceMode2D _mode = ForceMode2D.Force)
        {
            velocity += _force * (_mode == ForceMode2D.Force ? Time.deltaTime : 1f);
        }

        void Update()
        {
            velocity *= Mathf.Clamp01(1f - drag * Time.deltaTime);
            transform.position += (Vector3)velocity * Time.deltaTime;
        }
    }

    // A collider's bounds: a box or a sphere in world space (scaled, not turned).
    public class Collider : Component
    {
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size, center;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        /// <summary>
        /// Only the x scale sizes the sphere, while Unity uses the largest of the three axis
        /// scales.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (radius * 2f * Math.Abs(transform.lossyScale.x))); } }
    }
    public class FixedJoint : Component { }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public static class Physics
    {
        // Every active box the ray enters within _maxDistance: the ray in the box's local space against its center and size.
        public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance)
        {
            List<RaycastHit> all = new List<RaycastHit>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 o = box.transform.InverseTransformPoint(_ray.origin) - box.center, d = box.transform.InverseTransformPoint(_ray.origin + _ray.direction) - box.center - o;
                float[] from = { o.x, o.y, o.z }, along = { d.x, d.y, d.z }, size = { box.size.x, box.size.y, box.size.z };
                float enter = 0f, exit = _maxDistance;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float half = Math.Abs(size[i]) * 0.5f;
                    if (along[i] == 0f)
                    {
                        if (Math.Abs(from[i]) > half) exit = -1f;
                        continue;
                    }
                    float a = (-half - from[i]) / along[i], b = (half - from[i]) / along[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter <= exit) all.Add(new RaycastHit { distance = enter, point = _ray.origin + _ray.direction * enter, collider = box });
            }
            return all.ToArray();
        }
    }
}
