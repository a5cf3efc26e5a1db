// Head look-at IK of an enemy or NPC: the object to look at, the head bone, and the look, head and body weights.
using UnityEngine;

public class IKControl : MonoBehaviour
{
    /// <summary>
    /// Plain serialized state; this class applies no IK and reads none of these weights.
    /// </summary>
    public Transform lookObj;
    public Transform headBone;
    public float m_LookWeight;
    public float m_LookWeightTarg;
    public float m_HeadWeight;
    public float m_BodyWeight;
}
