/*
 * Every frame, it places each bone at its paired mount's position plus a fixed offset and a random
 * drift offset. Every half second, SlowLoop picks a new random target for the drift, and Update
 * eases the drift toward that target with a lerp, so bones wander smoothly instead of jumping.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyGlow : MonoBehaviour
{
    /// <summary>
    /// Paired by index with allBoneMounts, so this list needs at least as many entries as there are
    /// mounts.
    /// </summary>
    public List<GameObject> allBones = new List<GameObject>();
    public List<GameObject> allBoneMounts = new List<GameObject>();
    public Vector3 posOffset;
    public Vector3 posRandomOffset;
    public Vector3 posRandomOffsetLerp;
    public float offsetAmount;
    public Vector3 offsetMultiplyer;

    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("SlowLoop", .5f, .5f);
    }

    private void SlowLoop()
    {
        posRandomOffset = new Vector3(Random.Range(-offsetAmount, offsetAmount), Random.Range(-offsetAmount, offsetAmount), Random.Range(-offsetAmount, offsetAmount));
    }

    // Update is called once per frame
    void Update()
    {
        // Update Bones
        int i = 0;
        // Each frame closes a deltaTime fraction of the remaining gap, for example about 1/60 of
        // it at 60 fps.
        posRandomOffsetLerp = Vector3.Lerp(posRandomOffsetLerp, posRandomOffset, Time.deltaTime * 1);
        foreach (GameObject boneMount in allBoneMounts)
        {
            if (allBones[i] && boneMount)
            {
                // Update via mount
                allBones[i].transform.position = boneMount.transform.position + posOffset + posRandomOffsetLerp;
            }
            // The index advances even for skipped pairs, which keeps bones and mounts aligned.
            i++;
        }

    }
}
