// A breakable prop: Break frees its rigidbody pieces and throws them along a direction, away from the hit point.
using UnityEngine;

/// <summary>
/// Prop that scatters its rigidbody pieces when Break is called.
/// </summary>
public class PhysicsObject : MonoBehaviour
{
    public bool canBeShot;
    public float baseForce = 5f;

    public void Break(Vector3 _direction, float _force, Vector3 _hitPoint)
    {
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            r.isKinematic = false;
            // Push = (_direction + unit vector from hit point to piece) * _force, so pieces fly
            // outward from the hit.
            r.AddForce((_direction + (r.transform.position - _hitPoint).normalized) * _force, ForceMode.Impulse);
        }
    }
}
