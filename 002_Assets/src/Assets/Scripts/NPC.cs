/*
 * Runs one map character. SetPosition places it on a map piece's door or item node, picks where it
 * should walk to, then calls Process to spawn a card icon and record the talking bone's pose.
 * Start sets the first material fade value, spawns letter swarms and starts SlowLoop, which runs
 * once a second. SlowLoop picks new random targets for bobbing, idle looking and talking jitter.
 * Update eases toward those targets every frame, and also handles fading, scale-in near the party,
 * walking, and head tracking of the camera. CheckScriptMove reads save flags to turn walking off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class NPC : MonoBehaviour
{
    #region Variables
    public string npcName;

    public List<GameObject> allHideObjects = new List<GameObject>();

    public GameManager myGameManager;
    public MapPiece myMapPiece;

    /// <summary>
    /// Side index set by SetPosition: 0 is right, 1 is down, 2 is left and 3 is up. Other values
    /// leave the character at the origin.
    /// </summary>
    public float standingNode;

    public Animator myAnimator;

    public GameObject textMount;
    /// <summary>
    /// World position of the chosen node, or of the map piece's standing override. Its y is also
    /// the rest height that bobbing in Update adds to.
    /// </summary>
    public Vector3 basePos = Vector3.zero;
    public Vector3 baseRot = Vector3.zero;

    /// <summary>
    /// Distance the character is pushed along its own -right axis after it is rotated in
    /// SetPosition. It is zeroed when the map piece has an npcStandingNodeOverride.
    /// </summary>
    public float forwardOffset;
    
    //Movement
    [Header("Movement")]
    public bool doesMove = false;
    /// <summary>
    /// Update walks only when both doesMove and this flag are true. The local variable of the same
    /// name inside CheckScriptMove does not write to this field.
    /// </summary>
    public bool canMove = false;
    public bool doesSpawnOnItemNode = false;
    public bool doesSnapMovement;
    public bool doesBlockMoveRot;
    /// <summary>
    /// When set, SetPosition targets basePos plus overrideMovePos, and CheckScriptMove leaves the
    /// map NPC's doesMove unchanged.
    /// </summary>
    public bool doesOverrideScriptMove;
    public Vector3 movePos;
    public Vector3 moveRot;
    public float moveSpeed;
    public Vector3 overrideMovePos;

    [Header("Dynamic Checking")]
    public List<SaveManager.DynamicCheck> allDynamicChecks = new List<SaveManager.DynamicCheck>();

    public bool doesBob = false;
    /// <summary>
    /// Target height offset, rerolled each second in the range plus or minus bobStrength.
    /// bobOffsetLerp eases toward it at 0.2 times deltaTime.
    /// </summary>
    public float bobOffset;
    private float bobOffsetLerp;
    public float bobStrength;

    [Header("HeadMovement")]
    public IKControl myIKControl;
    /// <summary>
    /// Camera distance beyond which head tracking gives up on the camera.
    /// </summary>
    public float distanceToDeactivate;
    public bool doesMoveHead;
    public bool canMoveHead;
    /// <summary>
    /// Offset from the head bone used as the IK look point while the camera is beyond
    /// distanceToDeactivate.
    /// </summary>
    public Vector3 randomLookTarget;
    public float randomLookRange;
    public float randomLookHeightOffset;
    public float headLerpSpeed;
    /// <summary>
    /// Smallest size allowed for the x and z parts of randomLookTarget. SlowLoop pushes smaller
    /// values out to this edge.
    /// </summary>
    public float minCloseViewAngle;

    [Header("NonIKHeadMovement")]
    public bool isNOIK;
    /// <summary>
    /// Name of an animator bool that is set to canMoveHead every frame. An empty name skips the
    /// write.
    /// </summary>
    public string activeAnimationStateNOIK;
    public GameObject NOIKRotBone;

    //Main Object Scale In
    [Header("ScaleIn/Out")]
    public bool doesScaleIn;
    public float doesScaleInDistance;
    public float maxScaleSize;
    public float scaleInSpeed;
    public GameObject scaleInObject;


    [Header("Cards")]
    public bool doesMountCardIcon;
    public GameObject cardIconMount;
    public GameObject myCardIcon;
    public CheckFlagObject myCardCheckFlagObject;
    /// <summary>
    /// Written into the first check of the card icon's first hide-flag check when the icon is
    /// spawned.
    /// </summary>
    public string cardCompleteCheck;



    [Header("Talking")]
    public bool isTalking;
    public GameObject talkingBone;
    /// <summary>
    /// Talking bone's local angles, captured in Process. Talking jitter is added on top of them.
    /// </summary>
    private Vector3 talkingRot;
    public float talkingOffset;
    private Vector3 targetTalkingRot;

    public List<Renderer> allFadingRends = new List<Renderer>();
    [Header("Material Fading")]
    public bool doesMatFade;
    public float fadeDelay;
    /// <summary>
    /// Starts at 0. It is written to "_bColor" and rises by deltaTime, so the fade takes about one
    /// second once fadeDelay has run out.
    /// </summary>
    private float matFadingVal;


    public GameObject swarmCenterMount;
    public GameObject swarmPrefabObj;
    public bool doesSpawnSwarms;
    public int swarmAmount;
    public float swarmSize;
    public float swarmScale;
    [Header("Swarm Mesh")]
    public List<SwarmMesh> allSwarmMeshes = new List<SwarmMesh>();

    [Header("Particle Systems")]
    public List<ParticleSystem> allActivationParticles = new List<ParticleSystem>();

    #endregion
    private void Start()
    {
        // Sets the start value on every material before Update runs, so faded objects do not show
        // their unfaded look for a frame.
        if (doesMatFade)
        {
            foreach (Renderer r in allFadingRends)
            {
                foreach (Material m in r.materials)
                {
                    m.SetFloat("_bColor", matFadingVal);
                }
            }
        }
    
        if (doesSpawnSwarms)
        {
            
            // For each swarm: a random uppercase letter from the text manager's string, parented
            // here at the center mount, with a centerOffset of up to 1 unit per axis.
            // randomOffsetAmount is swarmSize plus 0.5 to 1, for example 2.5 to 3 when swarmSize
            // is 2, and baseScale is between swarmScale and twice that.
            for (int i = 0; i < swarmAmount; i++)
            {
                string charList = myGameManager.myTextManager.ReturnAtoAZ();
                GameObject newSwarm = Instantiate(swarmPrefabObj);
                SwarmMesh mySwarm = newSwarm.GetComponent<SwarmMesh>();
                mySwarm.randomOffsetAmount = UnityEngine.Random.Range(0.5f, 1f) + swarmSize;
                mySwarm.myManager = myGameManager;
                float offset = 1f;
                mySwarm.centerObject = swarmCenterMount;
                mySwarm.centerOffset = new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset), Random.Range(-offset, offset));
                newSwarm.transform.parent = this.transform;
                newSwarm.transform.position = swarmCenterMount.transform.position;
                newSwarm.transform.localScale = Vector3.one;
                mySwarm.baseScale = Random.Range(swarmScale, swarmScale * 2);
                // The integer Random.Range excludes its upper bound, so the index stays within the
                // string.
                mySwarm.myChar = charList[Random.Range(0, charList.Length)].ToString().ToUpper();
                mySwarm.myText.text = mySwarm.myChar;
                allSwarmMeshes.Add(mySwarm);
            }
        }




        // The first call comes after one second and then every second. Update smooths between
        // these once-a-second targets.
        InvokeRepeating("SlowLoop", 1, 1);
    }

    /// <summary>
    /// Returns false, and clears this NPC's doesMove, as soon as any non-empty script name has both
    /// of the first two flags of its matching allCryptScriptFlags entry set. With no map piece it
    /// returns true. The names list and the flags list are read with the same index, and each entry
    /// needs at least two flags.
    /// </summary>
    public bool CheckScriptMove()
    {
        bool canMove=true;
        if (myMapPiece)
        {
            if (myMapPiece.myNode.startCryptScriptsEditorNames.Count > 0)
            {
                for (int i = 0; i < myMapPiece.myNode.startCryptScriptsEditorNames.Count; i++)
                {
                    if (myMapPiece.myNode.startCryptScriptsEditorNames[i] != "")
                    {
                        if (myGameManager.mySaveManager.CheckFlag(myMapPiece.myNode.allCryptScriptFlags[i].allFlags[0]) == true)
                        {
                            if (myGameManager.mySaveManager.CheckFlag(myMapPiece.myNode.allCryptScriptFlags[i].allFlags[1]) == true)
                            {
                                doesMove = false;
                                canMove = false;
                                break;
                            }
                        }
                    }
                }
            }
            // Passes the result on to the map piece's own NPC unless that NPC overrides script
            // movement.
            if (!myMapPiece.myMapNPC.doesOverrideScriptMove)
            {
                myMapPiece.myMapNPC.doesMove = canMove;
            }
        }
        return canMove;

    }




    private void SlowLoop()
    {
        if (doesBob)
        {
            bobOffset = Random.Range(-1.0f, 1f) * bobStrength;
        }

        // x and z are uniform within plus or minus randomLookRange, and the height is fixed.
        randomLookTarget = new Vector3(Random.Range(-randomLookRange, randomLookRange), randomLookHeightOffset, Random.Range(-randomLookRange, randomLookRange));


        // These four checks push x and z out of the band from -minCloseViewAngle to
        // minCloseViewAngle, toward the edge on their own side. With a minimum of 0.5, x of -0.2
        // becomes -0.5, 0.3 becomes 0.5, and exactly 0 goes to +0.5.
        if (randomLookTarget.x > -minCloseViewAngle && randomLookTarget.x < 0f)
        {
            randomLookTarget = new Vector3(Mathf.Clamp(randomLookTarget.x, -999f, -minCloseViewAngle), randomLookTarget.y, randomLookTarget.z);
        }
        if (randomLookTarget.x < minCloseViewAngle && randomLookTarget.x >= 0f)
        {
            randomLookTarget = new Vector3(Mathf.Clamp(randomLookTarget.x, minCloseViewAngle, 999f), randomLookTarget.y, randomLookTarget.z);
        }
        if (randomLookTarget.z > -minCloseViewAngle && randomLookTarget.z < 0f)
        {
            randomLookTarget = new Vector3(randomLookTarget.x, randomLookTarget.y, Mathf.Clamp(randomLookTarget.z, -999f, -minCloseViewAngle));
        }
        if (randomLookTarget.z < minCloseViewAngle && randomLookTarget.z >= 0f)
        {
            randomLookTarget = new Vector3(randomLookTarget.x, randomLookTarget.y, Mathf.Clamp(randomLookTarget.z, minCloseViewAngle, 999f));
        }
        if (isTalking)
        {
            // Adds a random roll on z within plus or minus talkingOffset to the pose captured in
            // Process.
            targetTalkingRot = talkingRot + new Vector3(0, 0, Random.Range(-talkingOffset, talkingOffset));
        }
    }

    void Update()
    {
        if (doesMatFade)
        {
            // fadeDelay counts down first. The fade only advances once it is below zero.
            if (fadeDelay<0)
            {
                if (matFadingVal >= 1f)
                {
                    doesMatFade = false;
                }
                else
                {
                    foreach (Renderer r in allFadingRends)
                    {
                        foreach (Material m in r.materials)
                        {
                            m.SetFloat("_bColor", matFadingVal);
                        }
                    }
                    // The value is written before it is advanced. When it reaches 1, doesMatFade
                    // turns off and writes stop.
                    matFadingVal += Time.deltaTime * 1f;
                }
            }
            else
            {
                fadeDelay -= Time.deltaTime;
            }
        }

        if (isTalking)
        {
            if (talkingBone)
            {
               // Eases toward the jittered rotation at 5 times deltaTime. The target changes once
               // a second, which gives a loose talking wobble.
               talkingBone.transform.localRotation = Quaternion.Lerp(talkingBone.transform.localRotation, Quaternion.Euler(targetTalkingRot), Time.deltaTime * 5f);

            }
        }
        if (doesScaleIn)
        {
            if (scaleInObject)
            {
                // Within doesScaleInDistance of the party the target scale is maxScaleSize,
                // otherwise 0. The lerp grows or shrinks the object gradually, never instantly.
                float dist = Vector3.Distance(scaleInObject.transform.position, myGameManager.PartyControllerObj.transform.position);

                float scaleVal = 0f;
                if (dist < doesScaleInDistance)
                {
                    scaleVal = maxScaleSize;
                }

                scaleInObject.transform.localScale = Vector3.Lerp(scaleInObject.transform.localScale, Vector3.one*scaleVal, Time.deltaTime);
            }
        }
        // More than 1.5 units from movePos, the character moves toward it and turns to face it.
        // Inside that radius only the height is matched, and rotation eases to moveRot at 1.5
        // times moveSpeed. Example: 3 units away it travels, at 1 unit away it settles.
        if (doesMove&&canMove)
        {
            if (Vector3.Distance(transform.position, movePos) > 1.5f)
            {
                if (doesSnapMovement)
                {
                    transform.position = movePos;
                }
                else
                {
                    transform.position=Vector3.Lerp(transform.position, movePos, Time.deltaTime * moveSpeed);
                }

                if (!doesBlockMoveRot)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(movePos - transform.position), Time.deltaTime * 5f);
                }
            }
            else
            {
                if (doesSnapMovement)
                {
                    // Keeps x and z so that only the height snaps once the character has arrived.
                    transform.position = new Vector3(transform.position.x, movePos.y, transform.position.z);
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, movePos.y, transform.position.z), Time.deltaTime * moveSpeed);
                }


                if (!doesBlockMoveRot)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(moveRot), Time.deltaTime * moveSpeed * 1.5f);
                }
            }
        }
        // Runs after movement and overwrites y with basePos.y plus the eased offset. While
        // bobbing, this height wins over the height from movement.
        if (doesBob)
        {
            bobOffsetLerp = Mathf.Lerp(bobOffsetLerp, bobOffset, Time.deltaTime * 0.2f);

            if (doesBob)
            {
                transform.position = new Vector3(transform.position.x, basePos.y + bobOffsetLerp, transform.position.z);
            }
        }

        if (doesMoveHead)
        {
            // Non-IK path: within range, NOIKRotBone is pointed straight at the camera, and the
            // animator bool follows canMoveHead every frame.
            if (isNOIK)
            {
                if (myGameManager)
                {
                    if (Vector3.Distance(transform.position, myGameManager.myCameraObj.transform.position) > distanceToDeactivate)
                    {
                        canMoveHead = false;
                    }
                    else
                    {
                        canMoveHead = true;
                    }
                    if (canMoveHead)
                    {
                        if (NOIKRotBone)
                        {
                            NOIKRotBone.transform.LookAt(myGameManager.myCameraObj.transform.position);
                        }
                    }

                    if (myAnimator)
                    {
                        if (activeAnimationStateNOIK != "")
                        {
                            myAnimator.SetBool(activeAnimationStateNOIK, canMoveHead);
                        }
                    }


                }
            }


            // IK path, which can run alongside the non-IK path. Near the camera the look weight
            // target eases to 1 and the look object follows the camera. Farther away the weight
            // eases to 0.3 and the look object drifts to the head bone plus randomLookTarget.
            if (myIKControl)
            {
                if (myGameManager)
                {
                    if (Vector3.Distance(transform.position, myGameManager.myCameraObj.transform.position) > distanceToDeactivate)
                    {
                        canMoveHead = false;
                    }
                    else
                    {
                        canMoveHead = true;
                    }
                    if (canMoveHead)
                    {
                        myIKControl.m_LookWeightTarg = Mathf.Lerp(myIKControl.m_LookWeightTarg, 1f, Time.deltaTime);
                        myIKControl.lookObj.transform.position = Vector3.Lerp(myIKControl.lookObj.transform.position,
                        myGameManager.myCameraObj.transform.position, Time.deltaTime * headLerpSpeed);
                    }
                    else
                    {
                        myIKControl.m_LookWeightTarg = Mathf.Lerp(myIKControl.m_LookWeightTarg, 0.3f, Time.deltaTime);
                        myIKControl.lookObj.transform.position = Vector3.Lerp(myIKControl.lookObj.transform.position, myIKControl.headBone.transform.position + randomLookTarget,
                        Time.deltaTime * headLerpSpeed);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the map piece and side index. It does nothing more when the map piece is null. The
    /// base node comes from the side index and doesSpawnOnItemNode. For each direction other than
    /// containerDirection, the walk list gets one value that depends only on the side: 0 gives 2, 1
    /// gives 3, 2 gives 0 and 3 gives 1. The random pick therefore always returns that value.
    /// Example: side 0 stands at the right node and walks toward the down item node.
    /// </summary>
    public void SetPosition(float _position, MapPiece currMap)
    {
        myMapPiece = currMap;
        standingNode = _position;
        if (myMapPiece != null)
        {
            basePos = Vector3.zero;
            baseRot = Vector3.zero;


            List<int> exceptionList = new List<int>();
            List<int> moveExceptionList = new List<int>();
            float moveSetPos = 0;

            exceptionList.Add(myMapPiece.myNode.containerDirection);

            for (int i = 0; i < 4; i++)
            {
                if (!exceptionList.Contains(i))
                {
                    if (_position <= 1)
                    {
                        if (_position == 0)
                        {
                            moveExceptionList.Add(2);
                        }
                        else if (_position == 1)
                        {
                            moveExceptionList.Add(3);
                        }
                    }
                    else
                    {
                        if (_position == 2)
                        {
                            moveExceptionList.Add(0);
                        }
                        else if (_position == 3)
                        {
                            moveExceptionList.Add(1);
                        }
                    }

                }


            }
            // If no value was added, for example when the side is not 0 to 3, moveSetPos stays 0
            // and the target is the right item node.
            if (moveExceptionList.Count > 0)
            {
                moveSetPos = moveExceptionList[UnityEngine.Random.Range(0, moveExceptionList.Count)];
            }

            //standing node
            if (_position <= 1)
            {
                if (_position == 0)
                {
                    if (doesSpawnOnItemNode)
                    {
                        basePos = myMapPiece.rightItemNode.transform.position;
                        baseRot = myMapPiece.rightItemNode.transform.eulerAngles;
                    }
                    else
                    {
                        basePos = myMapPiece.rightDoorNode.transform.position;
                        baseRot = myMapPiece.rightDoorNode.transform.eulerAngles;
                    }
                    
                }
                else if (_position == 1)
                {
                    if (doesSpawnOnItemNode)
                    {
                        basePos = myMapPiece.downItemNode.transform.position;
                        baseRot = myMapPiece.downItemNode.transform.eulerAngles;
                    }
                    else
                    {
                        basePos = myMapPiece.downDoorNode.transform.position;
                        baseRot = myMapPiece.downDoorNode.transform.eulerAngles;
                    }
                }
            }
            else
            {
                if (_position == 2)
                {
                    if (doesSpawnOnItemNode)
                    {
                        basePos = myMapPiece.leftItemNode.transform.position;
                        baseRot = myMapPiece.leftItemNode.transform.eulerAngles;
                    }
                    else
                    {
                        basePos = myMapPiece.leftDoorNode.transform.position;
                        baseRot = myMapPiece.leftDoorNode.transform.eulerAngles;
                    }
                }
                else if (_position == 3)
                {
                    if (doesSpawnOnItemNode)
                    {
                        basePos = myMapPiece.upItemNode.transform.position;
                        baseRot = myMapPiece.upItemNode.transform.eulerAngles;
                    }
                    else
                    {
                        basePos = myMapPiece.upDoorNode.transform.position;
                        baseRot = myMapPiece.upDoorNode.transform.eulerAngles;
                    }
                }
            }

            //move node
            if (moveSetPos <= 1)
            {
                if (moveSetPos == 0)
                {
                    movePos = myMapPiece.rightItemNode.transform.position;
                    moveRot = myMapPiece.rightItemNode.transform.eulerAngles;
                }
                else if (moveSetPos == 1)
                {
                    movePos = myMapPiece.leftItemNode.transform.position;
                    moveRot = myMapPiece.leftItemNode.transform.eulerAngles;
                }

            }
            else
            {
                if (moveSetPos == 2)
                {
                    movePos = myMapPiece.downItemNode.transform.position;
                    moveRot = myMapPiece.downItemNode.transform.eulerAngles;
                }
                else if (moveSetPos == 3)
                {
                    movePos = myMapPiece.upItemNode.transform.position;
                    moveRot = myMapPiece.upItemNode.transform.eulerAngles;
                }
            }

            if (doesOverrideScriptMove)
            {
                // Uses basePos before the standing override below can replace it, so the override
                // offset is measured from the node.
                movePos = basePos +overrideMovePos;
            }
            else
            {
                // Walks only halfway: the midpoint between the item node and the map's standing
                // node, kept at base height. Example: an item at (4,0,0) and standing at (0,0,0)
                // give (2, basePos.y, 0).
                movePos = (movePos + myMapPiece.standingNode.transform.position) / 2f;
                movePos = new Vector3(movePos.x, basePos.y, movePos.z);
            }

            
            
            // Applied after movePos is fixed, so only the standing spot moves, and the forward
            // push is dropped.
            if (myMapPiece.npcStandingNodeOverride)
            {
                basePos = myMapPiece.npcStandingNodeOverride.transform.position;
                forwardOffset = 0;
            }
            Vector3 fowradPos=Vector3.zero;
            // Rotation is set first so that transform.right already points along the node's
            // facing. With forwardOffset 1, the character ends one unit toward its own left.
            transform.eulerAngles = baseRot;

            if (forwardOffset!=0)
            {
                fowradPos = -transform.right * forwardOffset;
            }
            transform.position = basePos + fowradPos;


            // Runs after placement so the card mount already has its final world position.
            Process();
        }
    }

    private void Process()
    {
        if (doesMountCardIcon)
        {
            // The icon is spawned under this character and placed at the mount. It is then
            // reparented to the enemy container, so it stays put when the character walks or bobs.
            GameObject newIcon = Instantiate(myGameManager.myMiniGameManager.cardWorldIcon, transform);
            newIcon.transform.position = cardIconMount.transform.position;
            newIcon.transform.parent=myGameManager.worldEnemyContainer.transform;
            myCardIcon= newIcon;
            myCardCheckFlagObject=myCardIcon.GetComponent<CheckFlagObject>();
            if (myCardCheckFlagObject)
            {
                // Writes into the first check of the prefab's first hide-flag entry, so the icon
                // prefab must already have both.
                myCardCheckFlagObject.allHideFlagChecks[0].allChecks[0] = cardCompleteCheck;
            }
        }

        if (isTalking)
        {
            // Captured once here, so the talking jitter centers on the pose at placement time.
            // This step reads talkingBone directly, so any NPC set to talk needs talkingBone
            // assigned.
            talkingRot = talkingBone.transform.localEulerAngles;
        }
    }
}
