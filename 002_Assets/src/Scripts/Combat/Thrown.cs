/*
 * Moves a spawned projectile each frame in one of two modes. While isTargettingEnemy is set, it
 * sits at the target enemy's hit mount with random jitter and destroys itself once killTime passes
 * 1. Otherwise it drifts along myTarg with jitter and destroys itself after straying more than
 * maxDist from startPos. It can also keep one object positioned from another through the game
 * manager's conversion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Thrown : MonoBehaviour
{
    public GameManager myGameManager;

    public Rigidbody myRigid;

    public Vector3 myTarg;

    public float mySpeed;

    public Vector3 randomOffset;

    public Vector3 startPos;

    public float maxDist;

    public bool isTargettingEnemy;

    public Enemy targettedEnemy;

    public float killTime;

    public float forceAmount;

    public List<ElectricEffect> myElectric = new List<ElectricEffect>();

    //tracking the pos of mounts
    public GameObject posTrackedMount;
    public GameObject baseTrackedMount;

    private void Update()
    {
        if (posTrackedMount && baseTrackedMount && myGameManager)
        {
            posTrackedMount.transform.position = myGameManager.CMToGameVector(baseTrackedMount.transform.position);
        }



        if (isTargettingEnemy)
        {
            // killTime grows by 2 per second, so starting from zero the object lives about half a
            // second once it locks on.
            if (killTime > 1)
            {
                if (this != null)
                {
                    Destroy(this.gameObject);
                    return;
                }


            }

            if (targettedEnemy)
            {
                // Each axis jitters uniformly within plus or minus the matching randomOffset
                // component.
                transform.position = targettedEnemy.hitMount.transform.position + new Vector3(UnityEngine.Random.Range(-randomOffset.x, randomOffset.x), UnityEngine.Random.Range(-randomOffset.y, randomOffset.y), UnityEngine.Random.Range(-randomOffset.z, randomOffset.z));
            }


            killTime += 2f * Time.deltaTime;
        }
        else
        {
            if (Vector3.Distance(transform.position, startPos) > maxDist)
            {
                if (this != null)
                {
                    Destroy(this.gameObject);
                    return;
                }


            }

            // The goal always lies ahead by myTarg*2 plus jitter, so MoveTowards advances at most
            // mySpeed units per second, in roughly myTarg's direction.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + (myTarg * 2) + new Vector3(UnityEngine.Random.Range(-randomOffset.x, randomOffset.x), UnityEngine.Random.Range(-randomOffset.y, randomOffset.y), UnityEngine.Random.Range(-randomOffset.z, randomOffset.z)), Time.deltaTime * mySpeed);
        }



    }
}
