/*
 * Flags an object as a bell, chest or quest spawner target, and at start caches the Rigidbody on
 * the bell and chest meshes.
 */
using UnityEngine;

public class Shootable : MonoBehaviour
{
    public bool isCrewBell;
    public GameObject bellMesh;
    [HideInInspector]
    public Rigidbody bellRigidBody;

    public bool isChest;
    public GameObject chestMesh;
    [HideInInspector]
    public Rigidbody chestRigidBody;
    public GameObject goldSpawnNode;

    public bool isQuestSpawner;
    public string QuestPool;

    // Start is called before the first frame update
    void Start()
    {
        // A Rigidbody is looked up only for an assigned mesh; otherwise the cached reference stays
        // null.
        if (bellMesh != null)
        {
            bellRigidBody = bellMesh.GetComponent<Rigidbody>();
        }
        if (chestMesh != null)
        {
            chestRigidBody = chestMesh.GetComponent<Rigidbody>();
        }
    }
}
