/*
 * Steers one fish in the fishing minigame, using a Rigidbody for motion and the minigame manager's
 * floater, candidate list and caught fish to choose its behaviour. Start derives the seek radius
 * and starts two timers, and the slower timer picks idle wander points around startPos. Each
 * frame, while the fish is not caught and is active, it shows its letters when it is a candidate,
 * swims to the lure when close enough or wanders otherwise, and follows fleeLocation while fleeing
 * or bait-locked. Flee is one-shot and also shrinks the fish, while ShortTermFlee only scares it
 * for 1.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishController : MonoBehaviour
{
    public GameManager myGameManager;
    public GameObject myDetector;
    public string fishGroup;

    public bool isIngredient;

    public Vector3 prevPos;
    public Vector3 nextPos;
    public Vector3 fleeLocation;

    public bool hasChecked;
    public List<AnimatedLetter> allAnimatedLetters = new List<AnimatedLetter>();
    public float speed;
    public Quaternion rotationBlend;
    public Rigidbody myRigid;
    public float fleeDistance;
    public float idleDistance;
    public GameObject myMesh;
    public string myName;
    public string myDetectionName;
    public float fleeSpeed;

    public bool isLured;
    public bool isCaught;
    public float distanceToLure;
    public bool isTextVisible;

    public bool isActive;
    public GameObject mouthMount;

    public Vector3 startPos;
    public float panicDir;
    public bool canBeCaught;
    public bool isFleeing;

    public bool hasFleeLocked;

    public int eatSpeed;
    public HighlightingSystem.Highlighter myHighlighter;
    public string collectableLetter;

    public float seekDistance;
    public float timeOnLure;
    public bool isDynamic;
    public bool isAgressive;

    public bool doesFleeOnStep;
    public List<string> catchEventStep = new List<string>();
    public bool doesCollectAllLetters;
    public bool hasCollectedAllLetters;
    public bool hasBaitLock;


    // Start is called before the first frame update
    void Start()
    {
        this.myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();

        // The fish notices the lure at half its flee distance; for example, a fleeDistance of 4
        // gives a seekDistance of 2.
        this.seekDistance = this.fleeDistance / 2f;

        if (myHighlighter)
        {
            myHighlighter.constant = false;
        }

        InvokeRepeating("SlowLoop", 1f, 1f);
        InvokeRepeating("SuperSlowLoop", 5f, 5f);
    }

    void SuperSlowLoop()
    {
        // Picks a new wander point every five seconds, within plus or minus idleDistance on X and
        // Z around startPos, keeping startPos's height.
        this.nextPos = this.startPos + (new Vector3(UnityEngine.Random.Range(-idleDistance, idleDistance), 0f, UnityEngine.Random.Range(-idleDistance, idleDistance)));
    }

    void SlowLoop()
    {
        if (this.hasChecked)
        {
            // prevPos only moves once the fish has drifted more than two units from it.
            if(Vector3.Distance(this.transform.position, this.prevPos) > 2f)
            {
                this.prevPos = this.transform.position;
                
            }
            
        }

        this.panicDir = UnityEngine.Random.Range(0, 1);
    }

    public void Flee()
    {
        // hasFleeLocked makes the first call the only one that takes effect, and a bait lock
        // blocks it entirely.
        if (!hasFleeLocked && !this.hasBaitLock)
        {
            this.canBeCaught = false;
            this.isLured = false;
            this.isFleeing = true;
            this.fleeLocation = this.startPos + new Vector3(UnityEngine.Random.Range(-1555f, 1555f), 0f, UnityEngine.Random.Range(-1555f, 1555f) * 100f);
            if (this.myHighlighter)
            {
                this.myHighlighter.constant = false;
            }

            // Setting this also starts the shrink to zero scale in Update, which runs even after
            // the fish is caught.
            this.hasFleeLocked = true;
        }

    }

    public void ShortTermFlee()
    {
        StartCoroutine(DelayedFlee());
    }

    IEnumerator DelayedFlee()
    {
        if (!this.hasBaitLock)
        {
            this.isFleeing = true;
            this.canBeCaught = false;
            this.fleeLocation = this.startPos + new Vector3(UnityEngine.Random.Range(-1555f, 1555f), 0f, UnityEngine.Random.Range(-1555f, 1555f) * 100f);
            // Each short flee halves the manager's lure bonus, so repeated scares shrink the range
            // at which fish are drawn in; a bonus of 1 becomes 0.5.
            myGameManager.myMiniGameManager.lureDistanceIncrease *= 0.5f;
            yield return new WaitForSeconds(1.2f);
            this.isFleeing = false;
            this.canBeCaught = true;
        }
      

    }

    void ShowText(bool _isShowing)
    {
        // isTextVisible makes showing and hiding idempotent, so the letters are shown or reset
        // only on a change; a fleeing fish always takes the hide branch.
        if (_isShowing && !this.isFleeing)
        {
            if (!this.isTextVisible)
            {
                foreach (AnimatedLetter myLetter in this.allAnimatedLetters)
                {
                    myLetter.Show();

                }

                this.isTextVisible = true;
            }
        }
        else
        {
            if (this.isTextVisible)
            {
                foreach (AnimatedLetter myLetter in this.allAnimatedLetters)
                {
                    myLetter.Reset();

                }

                this.isTextVisible = false;
            }
        }

        if (myHighlighter)
        {
            // The highlight stays on for any call made while the fish is not fleeing, including a
            // hide.
            myHighlighter.constant = !this.isFleeing;   
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (!this.isCaught)
        {
            // The distance ignores height by zeroing Y on both points, so only the horizontal gap
            // to the floater counts.
            this.distanceToLure = Vector3.Distance(new Vector3(this.transform.position.x, 0f, this.transform.position.z), new Vector3(myGameManager.myMiniGameManager.fishingFloater.transform.position.x, 0f, myGameManager.myMiniGameManager.fishingFloater.transform.position.z));
            if (this.isActive)
            {
                // The text shows only while the fish is a candidate and nothing has been caught
                // yet.
                if (myGameManager.myMiniGameManager.allPotentialFish.Contains(this) && !myGameManager.myMiniGameManager.caughtFish)
                {
                    this.ShowText(true);


                }
                else
                {
                    if (this.isTextVisible)
                    {
                        this.ShowText(false);
                    }
                }
                if (!myGameManager.myMiniGameManager.caughtFish)
                {
                    if (myGameManager.myMiniGameManager.allPotentialFish.Contains(this))
                    {
                        if (!this.isFleeing)
                        {
                            if (distanceToLure < 0.45f)
                            {
                                // Within 0.45 units of the floater, time on the lure grows at
                                // twice real time, and the manager is told on every frame that
                                // this is the current candidate.
                                this.timeOnLure += (2f * Time.deltaTime);
                                myGameManager.myMiniGameManager.SetPotentialFish(this);
                            }

                            // lureDistanceIncrease widens the seek radius: a seekDistance of 2
                            // plus a bonus of 1 lures the fish from 3 units away, at triple speed.
                            if (this.distanceToLure < this.seekDistance + myGameManager.myMiniGameManager.lureDistanceIncrease)
                            {
                                Vector3 targ = myGameManager.myMiniGameManager.fishingFloater.transform.position;
                                this.MoveCharacter(targ, targ, this.speed * 3f, false);
                                this.isLured = true;
                            }
                            else
                            {
                                MoveCharacter(this.nextPos, this.nextPos, this.speed, false);
                                this.isLured = false;
                            }
                        }

                    }
                    else
                    {
                        // Fish that are not candidates wander at double speed.
                        MoveCharacter(this.nextPos, this.nextPos, this.speed * 2f, false);

                    }
                    
                  

                }

                if (hasBaitLock && !isFleeing)
                {
                    Vector3 myMoveDir = new Vector3(myGameManager.partySubController.transform.position.x, 0f, myGameManager.partySubController.transform.position.z);
                    // While bait-locked, the fish pushes toward fleeLocation but faces the party
                    // sub's horizontal position, at speed times fleeSpeed divided by 1.6.
                    MoveCharacter(this.fleeLocation, myMoveDir, this.speed * (this.fleeSpeed / 1.6f), true);
                }
                if (this.isFleeing)
                {
                    this.MoveCharacter(this.fleeLocation, this.fleeLocation, this.speed * this.fleeSpeed, true);
                }

            }

        }
        
        if (this.hasFleeLocked)
        {
            this.transform.localScale = Vector3.Lerp(this.transform.localScale, Vector3.zero, Time.deltaTime * 0.4f);

        }
    }

    public void PullTowardsCamera()
    {
        if (hasBaitLock && !isFleeing)
        {
            Vector3 myMoveDir = myGameManager.myCameraObj.transform.forward * 1000f;
            Vector3 myDir = new Vector3(myMoveDir.x, 0f, myMoveDir.z);
            // The move target is the camera's flattened forward scaled by 1000 and the look target
            // is its negative, with triple fleeSpeed.
            MoveCharacter(myDir, -myDir, speed * (fleeSpeed * 3f), true);
        }
    }

    public void MoveCharacter(Vector3 myTarget, Vector3 myLookTarget, float moveSpeed, bool _isFleeing)
    {
        Vector3 dir = myTarget - this.transform.position;
        Vector3 lookDir = myLookTarget - this.transform.position;
        // Only the move direction is normalized, so the force magnitude depends on moveSpeed
        // alone, while the look direction keeps its length.
        dir.Normalize();

        // When the fish is exactly at the target, no force is applied and the rotation is left
        // alone.
        if (dir != Vector3.zero)
        {

            Quaternion targetRotation = Quaternion.LookRotation(lookDir);

            myRigid.AddForce(dir * moveSpeed, ForceMode.Impulse);
            float speedMulti = 2f;
            if (this.canBeCaught)
            {
                // The lerp factor is at least 1 for a non-negative moveSpeed, and Quaternion.Lerp
                // clamps it, so rotationBlend jumps straight to the target yaw; the two branches
                // differ only in speedMulti.
                this.rotationBlend = Quaternion.Lerp(this.rotationBlend, Quaternion.AngleAxis(targetRotation.eulerAngles.y, new Vector3(0f, 1f, 0f)), Time.deltaTime * moveSpeed * 100f + 1f);
                speedMulti = 1f;
            }
            else
            {
                this.rotationBlend = Quaternion.Lerp(this.rotationBlend, Quaternion.AngleAxis(targetRotation.eulerAngles.y, new Vector3(0f, 1f, 0f)), Time.deltaTime * moveSpeed * 100f + 1f);
            }

            if (this.isFleeing)
            {
                speedMulti = 5f;

            }
            // The mesh itself eases toward that yaw at deltaTime times moveSpeed times speedMulti,
            // where speedMulti is 1 when catchable, 2 otherwise and 5 while fleeing.
            this.myMesh.transform.rotation = Quaternion.Lerp(this.myMesh.transform.rotation, this.rotationBlend, Time.deltaTime * moveSpeed * speedMulti);
        }
    }

}
