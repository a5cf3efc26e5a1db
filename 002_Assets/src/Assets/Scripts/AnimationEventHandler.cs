/*
 * Passes footstep animation events to the Enemy on this object or a parent, and does nothing when
 * there is none.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public Enemy myEnemy;

    void Start()
    {
        if (GetComponentInParent<Enemy>() != null)
        {
            myEnemy = GetComponentInParent<Enemy>();
        }
    }

    public void ProcessFootsteps()
    {
        if (myEnemy)
        {
            myEnemy.PlayFootStep();
        }
    }
}
