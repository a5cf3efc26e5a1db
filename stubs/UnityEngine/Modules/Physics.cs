// Stand-in for UnityEngine's physics modules: bodies store what is set; no simulation; a raycast hits the active box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public void AddForce(Vector3 _force, ForceMode _mode = ForceMode.Force) { }
        public void AddTorque(Vector3 _torque, ForceMode _mode = ForceMode.Force) { }
    }

    public class Rigidbody2D : Component
    {
        public void AddForce(Vector2 _force, ForceMode2D _mode = ForceMode2D.Force) { }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { public Vector3 size, center; }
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
