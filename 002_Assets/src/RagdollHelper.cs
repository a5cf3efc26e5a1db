// Switches an enemy between animation and ragdoll: ragdolled frees its body rigidbodies and stops its animator.
using System.Collections.Generic;
using UnityEngine;

public class RagdollHelper : MonoBehaviour
{
    public List<Rigidbody> ignoreBodyParts = new List<Rigidbody>();
    public float ragdollToMecanimBlendTime = 0.5f;
    /// <summary>
    /// Filled only by Process, so setting ragdolled before Process changes no body part.
    /// </summary>
    List<Rigidbody> allBodyParts = new List<Rigidbody>();
    Animator myAnimator;
    bool isRagdolled;

    public bool ragdolled
    {
        get
        {
            return isRagdolled;
        }
        // Applies on every set, even with an unchanged value: true makes the parts non-kinematic
        // so physics moves them and stops the animator, and false does the reverse.
        set
        {
            isRagdolled = value;
            foreach (Rigidbody r in allBodyParts)
            {
                if (r)
                {
                    r.isKinematic = !value;
                }
            }
            if (myAnimator)
            {
                myAnimator.enabled = !value;
            }
        }
    }

    /// <summary>
    /// Rebuilds the body part list from all child rigidbodies except ignoreBodyParts, then leaves
    /// the enemy animated.
    /// </summary>
    public void Process()
    {
        myAnimator = GetComponentInChildren<Animator>();
        allBodyParts.Clear();
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            if (!ignoreBodyParts.Contains(r))
            {
                allBodyParts.Add(r);
            }
        }
        ragdolled = false;
    }
}
