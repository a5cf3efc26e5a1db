// Stand-in for UnityEngine's physics modules: bodies store what is set; no simulation, raycasts hit nothing.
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
    public class BoxCollider : Collider { public Vector3 size; }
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
        public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance) { return new RaycastHit[0]; }
    }
}
