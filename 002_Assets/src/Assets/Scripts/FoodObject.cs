/*
 * Moves one food creature around a spot on a bug container's surface; it runs off when scared and
 * is drawn in or destroyed when collected. Process must run first to set startPos, parent the
 * creature to the container and align its mesh with the container's backing object. A two-second
 * timer picks wander targets in the plane given by placeDirection. Update moves toward the target,
 * turns the mesh to face it, and handles running away and lerping toward the orb point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodObject : MonoBehaviour
{
    public GameManager myGameManager;
    public BugCollectionContainer myBugContainer;
    public AudioSource myAudioSource;

    public string foodDetectionName;
    public string foodName;

    public bool doesMove;
    public Vector3 startPos;
    public float moveSpeed;
    public GameObject textMount;
    public float rotateSpeed;
    public int totalLettersMined;
    public Vector3 startAngle;
    Quaternion rotationBlend;

    public Vector3 moveTarget;
    public int placeDirection;
    public float seekRange;
    public float seekRangeMax;
    public GameObject meshController;
    public GameObject rotController;
    public Vector3 rotDir;
    public Quaternion targetRot;
    public Quaternion baseRotOffset;
    public Rigidbody myRigid;
    public ParticleSystem myDeathEffect;

    public bool lerpTowardsPlayer;
    public bool isRunningAway;
    public bool hasEscaped;
    public float runSpeed;
    public Vector3 escapePoint;
    public float escapeDistance;

    public string moveAudioPool;
    public bool isDynamic;
    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("SlowLoop", 0f, 2f);
        // Any Rigidbody assigned in the Inspector is replaced by the one on this GameObject.
        myRigid = GetComponent<Rigidbody>();
        // Movement audio plays only when both the audio source and the game manager are set.
        if(myAudioSource && myGameManager)
        {
            this.myAudioSource.clip = this.myGameManager.myAudioManager.ReturnPoolAudio(moveAudioPool);
            this.myAudioSource.Play();
        }
      
    }

    void SlowLoop()
    {
        if (!this.isRunningAway && !this.hasEscaped)
        {
            // Takes a random offset in plus or minus seekRange per axis; one axis is then zeroed
            // so the bug stays in its surface plane.
            this.moveTarget = new Vector3(UnityEngine.Random.Range(-this.seekRange, this.seekRange), UnityEngine.Random.Range(-this.seekRange, this.seekRange), UnityEngine.Random.Range(-this.seekRange, this.seekRange));

            // Directions 1 and 3 move in X and Y and spin about Z, while 2 and 0 move in Y and Z
            // and spin about X; any other value keeps all three axes and the previous rotDir and
            // offset.
            if (this.placeDirection == 1 || this.placeDirection == 3)
            {
                this.moveTarget = new Vector3(this.moveTarget.x, this.moveTarget.y, 0f);
                this.rotDir = new Vector3(0f, 0f, 1f);
                if (this.placeDirection == 1)
                {
                    this.baseRotOffset = Quaternion.Euler(new Vector3(-90f, 0f, 0f));

                }
                else
                {
                    this.baseRotOffset = Quaternion.Euler(new Vector3(90f, 0f, 0f));

                }
            }

            if (this.placeDirection == 2 || this.placeDirection == 0)
            {
                this.moveTarget = new Vector3(0f, this.moveTarget.y, this.moveTarget.z);
                this.rotDir = new Vector3(1f, 0f, 0f);
                if (this.placeDirection == 2)
                {
                    this.baseRotOffset = Quaternion.Euler(new Vector3(90f, 0f, 90f));

                }
                else
                {
                    this.baseRotOffset = Quaternion.Euler(new Vector3(270f, 0f, -90f));

                }
            }

            // Beyond seekRangeMax from startPos the offset is dropped, so the next target is
            // startPos itself and the bug walks back.
            if ((Vector3.Distance(this.transform.position, this.startPos) > this.seekRangeMax))
            {
                this.moveTarget = Vector3.zero;
            }

            this.moveTarget = this.startPos + this.moveTarget;
        }
    }

    public void Process(Vector3 _startPos, BugCollectionContainer _targBugContainer)
    {
        this.startAngle = _targBugContainer.backingObject.transform.eulerAngles;

        this.startPos = _startPos;

        this.transform.parent = _targBugContainer.transform;

        // Integer Random.Range excludes its upper bound, so this is a 50/50 choice between 0 and
        // 1.
        if (Random.Range(0, 2) == 1)
        {
            this.escapePoint = new Vector3(0f, 10f, 0f);
        }
        else
        {
            this.escapePoint = new Vector3(0f, -10f, 0f);
        }

        // This uses the myBugContainer field, not the argument, so the field must already be set.
        this.meshController.transform.rotation = this.myBugContainer.backingObject.transform.rotation;
        this.baseRotOffset = this.myBugContainer.backingObject.transform.rotation;
    }

    public void Kill()
    {
        StartCoroutine("DelayedKill");
    }

    IEnumerator DelayedKill()
    {
        // The body is made non-kinematic and the effect is started before the 0.1 second wait, and
        // only then is the object destroyed.
        this.myRigid.isKinematic = false;
        this.myGameManager.SpawnOrbSpirit(this.transform.position, 3, 0);
        this.myDeathEffect.Play();
        yield return new WaitForSeconds(0.1f);

        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (this.lerpTowardsPlayer)
        {
            // While the bug is being collected, all other movement is skipped and it eases toward
            // the orb point at a rate of 7.
            this.transform.position = Vector3.Lerp(this.transform.position, this.myGameManager.orbLerpObject.transform.position, Time.deltaTime * 7f);

        }
        else
        {
            if (this.isRunningAway)
            {
                this.moveTarget = this.startPos + new Vector3(0f, 10f, 0f);
                this.runSpeed = 8f;
                // The bug escapes once it is farther than escapeDistance from startPos or more
                // than 6 units above or below the camera, and it is then deactivated.
                if(Vector3.Distance(this.startPos, this.transform.position) > this.escapeDistance || this.transform.position.y > this.myGameManager.myCameraObj.transform.position.y + 6f || this.transform.position.y < this.myGameManager.myCameraObj.transform.position.y - 6f)
                {
                    this.hasEscaped = true;
                    this.gameObject.SetActive(false);
                }
            }
            else
            {
                this.runSpeed = 1f;
                
            }

            if (this.myBugContainer)
            {
                this.transform.eulerAngles = this.myBugContainer.backingObject.transform.eulerAngles;
            }
            
            this.MoveCharacter(this.moveTarget);
            
            this.rotController.transform.LookAt(this.moveTarget);
            // rotController's yaw becomes an angle about rotDir, blended at rotateSpeed times 24
            // times runSpeed; the mesh then follows blend times baseRotOffset more slowly.
            this.rotationBlend = Quaternion.Lerp(this.rotationBlend, Quaternion.AngleAxis(this.rotController.transform.eulerAngles.y, this.rotDir), Time.deltaTime * (this.rotateSpeed * 24f *runSpeed));
            this.meshController.transform.rotation = Quaternion.Lerp(this.meshController.transform.rotation, this.rotationBlend * this.baseRotOffset, Time.deltaTime * this.rotateSpeed * runSpeed);
        }
    }

    void MoveCharacter(Vector3 myTarget)
    {
        Vector3 dir = myTarget - this.transform.position;
        Quaternion lookDir = Quaternion.LookRotation(dir);
        if (dir != Vector3.zero)
        {
            // For example, a moveSpeed of 0.5 gives 0.5 units per second normally and 4 while
            // running, since runSpeed is 1 or 8.
            this.transform.position = Vector3.MoveTowards(this.transform.position, myTarget, Time.deltaTime * (this.moveSpeed * runSpeed));
        }
       
    }
}
