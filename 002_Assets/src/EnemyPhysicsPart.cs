/*
 * Keeps a physics body part parented to its mount object. When randomRotateMount is set, SlowLoop
 * picks a new random rotation every second, and LateUpdate eases the rigidbody's rotation toward
 * that rotation applied on top of its starting rotation. StartDeathTimer makes the part kinematic
 * and destroys it two seconds later.
 */
using Rewired.Platforms;
using UnityEngine;

public class EnemyPhysicsPart : MonoBehaviour
{
    public GameObject myMountObject;
    public Rigidbody myRigid;
    public Vector3 offsetPos;
    public Vector3 offsetRot;
    public bool randomRotateMount;
    public float randomRotAmount;
    private Quaternion randRot;
    private Quaternion baseRot;
    public float randRotSpeed;

    private void Awake()
    {
        transform.parent = myMountObject.transform;
        // Captured once, after reparenting, as the world rotation that each random rotation is
        // added to.
        baseRot = myRigid.transform.rotation;
        if (randomRotateMount == true)
        {
            InvokeRepeating("SlowLoop", 1f, 1f);
        }
    }

    public void StartDeathTimer()
    {
        Invoke("DestroyPart", 2f);
    }

    private void DestroyPart()
    {
        myRigid.isKinematic = true;
        Destroy(gameObject);
    }

    private void SlowLoop()
    {
        if(randomRotateMount == true)
        {
            randRot = Quaternion.Euler(new Vector3(Random.Range(-randomRotAmount, randomRotAmount), Random.Range(-randomRotAmount, randomRotAmount), Random.Range(-randomRotAmount, randomRotAmount)));
        }
        
    }

    private void LateUpdate()
    {
        if (randomRotateMount == true)
        {
            myRigid.transform.rotation = Quaternion.Lerp(myRigid.transform.rotation, randRot * baseRot, Time.deltaTime * randRotSpeed);
        }
    }
}
