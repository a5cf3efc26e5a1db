/*
 * Drives a trap, potion or companion object. Process randomizes speed, direction, rotation and
 * mesh scale. Update runs only while doesUpdate and canUpdate are both set: it moves the object
 * toward a target, runs the potion's effect-and-vanish timeline, steers a companion around the
 * party and current enemy, and shrinks and kills the object on a timer. Trigger contacts hand
 * enemies to the spell manager's TrapEnemy and toggle movement by whether the last trigger was a
 * floor blocker. StartAttack opens a timed window in which isCompanionAttacking is set.
 */
using Rewired.ComponentControls.Effects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;
using UnityEngine.Rendering;
using static UnityEngine.GraphicsBuffer;

public class Trap : MonoBehaviour
{
    public GameManager myGameManager;

    public string trapName;

    public bool doesVampireHealth;
    public int characterVampireID;

    public bool doesSlowEnemy;
    public float slowAmount;

    public Vector3 landingPosition;
    public bool hasActivated;

    public Rigidbody myRigid;

    public Animator myAnimator;

    public int trapDamage;
    public bool doesUseDamageCaps;
    public bool doesUseDamageTimer;

    public bool doesUpdate;
    public bool canUpdate;
    public bool doesDeleteOtherClones;

    //trap behavior type
    //production type trap
    public bool isTrap;
    //potions
    public bool isPotion;
    /// <summary>
    /// Ensures the potion's death effect is spawned only once.
    /// </summary>
    private bool hasSpawnedPotionEffect;
    /// <summary>
    /// How far below zero deathCount may fall before the potion deactivates.
    /// </summary>
    public float potionDeathTime;
    //companion behavior
    public bool isCompanion;
    [Header("Companion")]
    public string companionName;
    public string companionDetectionName;
    public Vector3 moveTarg;
    public Vector3 lookTarg;
    public float companionMoveRange;
    public bool isCompanionAttacking;
    /// <summary>
    /// Extra speed added on top of moveSpeed while a companion is positioning in combat.
    /// </summary>
    public float chargeAdder;
    public float companionDelayBeforeAttack;
    public float companionDelayAfterAttack;
    public string companionScript;

    //floor trap
    public bool isFloorTrap;

    //floor and enemy contact probably
    [Header("Collider Detection")]
    public bool useAccurateDetection;
    public bool doesMountOnCollision;
    public bool doesSnapToEnemyPos;
    public Transform savedMountBody;
    public bool isMountingToSavedBody;
    public float mountDistanceFromBone;
    public bool blockRigidDeactivation;
    public bool doesGoKinematicOnActivation;

    //attacking
    [Header("Attacking")]
    public string deathEffectName;
    public float deathEffectScale;
    public float deathTime;
    /// <summary>
    /// Starts at zero and falls by deathTime each second while updating.
    /// </summary>
    private float deathCount;
    public float meshScale;
    public float minAttackTimer;
    public bool doesRagdoll;


    //all movement varibales
    [Header("Movement")]
    public bool doesMove;
    public Vector3 moveDir;
    public float moveSpeed;
    public float moveSpeedLerp;
    public bool canMove;
    /// <summary>
    /// Yaw-only rotation that MoveCharacter steers toward the look direction before the transform
    /// eases to it.
    /// </summary>
    private Quaternion rotationBlend;
    public float rotLerpSpeed;
    public bool doesRotateUpwards;
    public bool doesRandomRotOnSpawn;
    public bool doesRandomlyChangeDirection;



    //all care of destruction
    [Header("Self Destroy")]
    public bool doesDestroyOnTimer;
    public float totalDestroyTime;

    //audio for self
    [Header("Audio")]
    public string spawnAudioPool;
    public string activateAudioPool;
    public string activateWorldAudioPool;

    //companion ambient audio
    public string ambientPool;
    /// <summary>
    /// Percent chance, checked every five seconds, of playing the ambient pool.
    /// </summary>
    public int ambientPoolChance;

    [Header("Potion")]
    public GameObject worldParticleContainer;

    void Start()
    {
        InvokeRepeating("FastLoop", .5f, .5f);

        if (isCompanion)
        {
            // Only scheduled when isCompanion is already set at Start.
            InvokeRepeating("SuperSlowLoop", 5f, 5f);
        }

    }

    void FastLoop()
    {
        if (doesRandomlyChangeDirection)
        {
            // Every half second picks a new horizontal direction with components in -1..1; unlike
            // Process, it is not scaled by moveSpeed.
            moveDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
        }
    }

    void SuperSlowLoop()
    {
        if (isCompanion)
        {
            // Range(0, 100) on ints yields 0 to 99, so ambientPoolChance 25 plays on 25 of 100
            // draws.
            if (UnityEngine.Random.Range(0, 100) < ambientPoolChance)
            {
                myGameManager.myAudioManager.PlayPoolAudio(ambientPool);
            }
        }
    }

    /// <summary>
    /// The animation trigger and damage are set at once; isCompanionAttacking turns on after
    /// companionDelayBeforeAttack and off again after companionDelayAfterAttack more seconds.
    /// </summary>
    IEnumerator StartCompanionAttack(int _damage)
    {
        if (myAnimator)
        {
            myAnimator.SetTrigger("isAttacking");
        }
        trapDamage = _damage;

        yield return new WaitForSeconds(companionDelayBeforeAttack);


        isCompanionAttacking = true;

        yield return new WaitForSeconds(companionDelayAfterAttack);

        isCompanionAttacking = false;
    }

    public void StartAttack(int _damage)
    {
        StartCoroutine(StartCompanionAttack(_damage));
    }

    private void Update()
    {
        if (doesUpdate && canUpdate)
        {
            // Default targets sit one moveDir ahead, which keeps a moving trap drifting; the
            // companion branch below replaces them.
            moveTarg = myRigid.transform.position + moveDir;
            lookTarg = myRigid.transform.position + moveDir;

            if (this != null)
            {
                deathCount -= deathTime * Time.deltaTime;
                minAttackTimer -= 1f * Time.deltaTime;
            }

            if (isPotion)
            {
                if (deathEffectName != null)
                {
                    if (myGameManager)
                    {

                        // deathCount starts at zero, so the effect spawns on the first updating
                        // frame.
                        if (deathCount <= 0 && !hasSpawnedPotionEffect)
                        {
                            myGameManager.mySpellManager.SpawnEffect(this.gameObject, deathEffectName, deathEffectScale, "Default", Vector3.zero);

                            hasSpawnedPotionEffect = true;
                        }
                    }
                }

                // Example: deathTime 2 and potionDeathTime 3 make deathCount pass -3 after 1.5
                // seconds, when the potion plays its sound and deactivates.
                if (deathCount < -potionDeathTime)
                {
                    myGameManager.myAudioManager.PlayGenericAudio("potionthrow01");

                    doesUpdate = false;
                    gameObject.SetActive(false);
                }
            }

            if (isCompanion)
            {
                if (myGameManager)
                {
                    float dist = Vector3.Distance(myRigid.transform.position, myGameManager.partySubController.transform.position);

                    if (isCompanionAttacking)
                    {
                        if (myGameManager.currentlyLoadedEnemy)
                        {
                            // The enemy position is flattened to the party's height; the companion
                            // aims one unit from it against the camera's forward, faces the enemy
                            // and gets 22 extra speed.
                            Vector3 enemyPos = new Vector3(myGameManager.currentlyLoadedEnemy.transform.position.x, myGameManager.partySubController.transform.position.y, myGameManager.currentlyLoadedEnemy.transform.position.z);
                            moveTarg = enemyPos + myGameManager.myCameraObj.transform.forward * -1f;
                            lookTarg = enemyPos;

                            float dist2 = Vector3.Distance(myRigid.transform.position, moveTarg);

                            chargeAdder = 22f;
                            
                        }
                    }
                    else
                    {
                        if (myGameManager.currentlyLoadedEnemy)
                        {
                            // In combat but not attacking, it waits ten units behind the party
                            // along the camera's forward.
                            moveTarg = myGameManager.partySubController.transform.position + myGameManager.myCameraObj.transform.forward * -10f;
                            lookTarg = myGameManager.partySubController.transform.position + myGameManager.myCameraObj.transform.forward * -10f;
                            float dist2 = Vector3.Distance(myRigid.transform.position, moveTarg);
                            chargeAdder = 22f;
                        }
                        else
                        {
                            // Out of combat it follows the party at base speed.
                            moveTarg = myGameManager.partySubController.transform.position;
                            lookTarg = myGameManager.partySubController.transform.position;
                            chargeAdder = 0;
                        }
                        
                    }

                    // Companions can always move, overriding the canMove that OnTriggerEnter sets.
                    canMove = true;
                }

            }

            if (canMove && doesMove)
            {
                // Within 5 units of the target the speed eases to zero, otherwise to moveSpeed
                // plus chargeAdder, so the object slows to a stop near its goal.
                if (Vector3.Distance(myRigid.transform.position, moveTarg) < 5f)
                {
                    moveSpeedLerp = Mathf.Lerp(moveSpeedLerp, 0, Time.deltaTime * 15f);
                }
                else
                {
                    moveSpeedLerp = Mathf.Lerp(moveSpeedLerp, moveSpeed + chargeAdder, Time.deltaTime * 15f);
                }
                
                MoveCharacter(moveTarg, lookTarg, moveSpeedLerp);

                if (myAnimator)
                {
                    // Sent as a fraction of moveSpeed: moveSpeed 4 with chargeAdder 22 can reach
                    // 26/4 = 6.5.
                    myAnimator.SetFloat("moveSpeed", moveSpeedLerp / moveSpeed);
                }

                if (doesRotateUpwards)
                {
                    // Keeps only yaw, easing pitch and roll back to zero.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, transform.localEulerAngles.y, 0), Time.deltaTime * rotLerpSpeed);
                }

            }
            

            if (doesDestroyOnTimer)
            {
                if (totalDestroyTime > 0)
                {
                    // In the last second meshScale drops to 0, so the animator's transform shrinks
                    // toward nothing before KillTrap runs.
                    if (totalDestroyTime < 1f)
                    {
                        meshScale = 0f;
                    }

                    totalDestroyTime -= 1f * Time.deltaTime;
                    myAnimator.transform.localScale = Vector3.Lerp(myAnimator.transform.localScale, Vector3.one * meshScale, Time.deltaTime * 5f);
                }
                else
                {
                    // Cleared so this timer branch does not run again.
                    doesDestroyOnTimer = false;

                    if (this != null)
                    {
                        KillTrap();
                    }
                    
                }
                
            }

            
        }
    }

    /// <summary>
    /// Steps the position toward myTarget by moveSpeed per second and turns toward myLookTarget
    /// around the vertical axis only; the parameter shadows the field and receives the eased speed.
    /// Nothing moves when the look target is at the current position, because the direction is then
    /// zero.
    /// </summary>
    void MoveCharacter(Vector3 myTarget, Vector3 myLookTarget, float moveSpeed)
    {
        Vector3 targetDirection = myLookTarget - transform.position;
        targetDirection.Normalize();

        if (targetDirection != Vector3.zero)
        {
            Vector3 forward = Vector3.up;
            Quaternion lookrot = Quaternion.LookRotation(targetDirection);
            transform.position = Vector3.MoveTowards(transform.position, myTarget, Time.deltaTime * moveSpeed);

            // Quaternion.Lerp clamps its factor, and this one is at least 1 for non-negative
            // rotLerpSpeed, so rotationBlend jumps straight to the target yaw and the smoothing
            // comes from the next line.
            rotationBlend = Quaternion.Lerp(rotationBlend, Quaternion.AngleAxis(lookrot.eulerAngles.y, new Vector3(0, 1, 0)), Time.deltaTime * (rotLerpSpeed / 10) + 1f);

            transform.rotation = Quaternion.Lerp(transform.rotation, rotationBlend, Time.deltaTime * rotLerpSpeed);
        }


    }

    /// <summary>
    /// Deactivates rather than destroys. A companion also clears the saved companion name and the
    /// game manager's companion reference, if one is set.
    /// </summary>
    public void KillTrap()
    {
        if (this != null)
        {
            if (isCompanion)
            {
                if (myGameManager.myCompanion)
                {
                    myGameManager.mySaveManager.companionName = string.Empty;
                    myGameManager.myCompanion = null;
                }
            }

            print("killing trap" + this.gameObject.name);

            gameObject.SetActive(false);
        }
    }

    public void Process()
    {
        if (doesMove)
        {
            // Raises speed by up to 10%: moveSpeed 10 becomes a value from 10 to 11. Calling
            // Process again compounds this.
            float moveChange = UnityEngine.Random.Range(moveSpeed, moveSpeed + moveSpeed / 10);

            moveSpeed = moveChange;

            // The direction is scaled by the new speed, so the default target lies up to about
            // 1.41 times moveSpeed away.
            moveDir = new Vector3 (UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)) * moveSpeed;
        }
        if (doesRandomRotOnSpawn)
        {
            transform.rotation = Quaternion.Euler(new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f)));
        }

        if (myAnimator)
        {
            myAnimator.transform.localScale = Vector3.one * meshScale;
        }

        if (worldParticleContainer)
        {
            worldParticleContainer.gameObject.SetActive(true);
        }


    }

    private void OnTriggerEnter(Collider other)
    {
        //if this trap can inflict damage
        if (isTrap)
        {
            if (other.tag == "Ragdoll")
            {

                // Ragdoll parts are traced up to their Enemy; with accurate detection the hit bone
                // is stored in savedMountBody.
                Enemy tempEnem = other.transform.GetComponentInParent<Enemy>();


                if (tempEnem)
                {
                    if (useAccurateDetection)
                    {
                        savedMountBody = other.transform;

                        myGameManager.mySpellManager.TrapEnemy(tempEnem, trapDamage, this, doesRagdoll);
                    }
                }




            }

            if (other.tag == "EnemyRaycatcher")
            {
                Enemy tempEnem = other.transform.GetComponentInParent<Enemy>();

                if (tempEnem)
                {
                    // Traps here when the enemy lacks ragdoll trap collision, or has it but this
                    // trap does not use accurate detection. Enemies with it, struck by accurate
                    // traps, are handled only by the Ragdoll branch.
                    if (!useAccurateDetection && tempEnem.usesRagdollTrapCollision  || !tempEnem.usesRagdollTrapCollision)
                    {
                        print("trapping inaccurately");
                        myGameManager.mySpellManager.TrapEnemy(tempEnem, trapDamage, this, doesRagdoll);
                    }
                        
                }
                
            }
        }
        
        // Runs for every trigger: entering a floor blocker enables movement and, unless
        // blockRigidDeactivation is set, freezes rigidbody rotation; entering anything else,
        // including an enemy, stops movement for non-companions.
        if (other.tag == "FloorBlocker")
        {
            canMove = true;
            if (!blockRigidDeactivation)
            {
                myRigid.freezeRotation = true;
            }
            
        }
        else
        {
            canMove = false;
        }
        
    }
}
