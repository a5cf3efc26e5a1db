/*
 * Handles trigger entry: when a collider tagged Fauna enters and carries a Fauna component, it
 * calls that component's ColliderPush.
 */
using UnityEngine;

public class EnemyDetector : MonoBehaviour
{

    public Enemy myEnemy;

    // Detect Corpses and push them
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Fauna")
        {
           Fauna foundCorpse = other.transform.GetComponent<Fauna>();
            if (foundCorpse)
            {
                foundCorpse.ColliderPush();
            }
        }
       
    }
}
