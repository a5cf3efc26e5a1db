/*
 * Moves a spawned visual effect in one of two modes. In physics mode, Start puts the object at a
 * fixed z, aims it back at its spawn point with a set and a random tilt, and fires one impulse.
 * Otherwise, Start puts it at a random offset around the spawn point and aims it near that point,
 * and Update slides it along its forward axis on the spawn plane. In both modes the mesh scale
 * eases from startSize toward endSize.
 */
using UnityEngine;

public class MoveEffect : MonoBehaviour
{
    Vector3 startPos;
    Vector3 lookPos;

    public float moveSpeed;
    public float startSize;
    public float endSize;
    public float scalerSpeed;
    public float totalStartOffset = 100f;

    [Header("Animator")]
    public Animator myAnimator;
    public bool doesForceAnimationState;
    public string moveAnimationState;
    public GameObject myMesh;
    public float lookPosOffset;

    [Header("Physics Forward")]
    public bool isPhysicsForward;
    public Rigidbody myRigid;
    public Vector3 startRot;
    public Vector3 startRandomRot;
    public float distanceToCam;
    public Vector3 startForce;

    // Start is called before the first frame update
    void Start()
    {
        startPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        myMesh.transform.localScale = Vector3.one * startSize;

        if(isPhysicsForward)
        {
            //ok, here comes the difference here..
            transform.position = new Vector3(startPos.x, startPos.y, distanceToCam);
            transform.LookAt(startPos);
            // The final rotation adds three parts: the angles from LookAt, startRot, and a random
            // value within ±startRandomRot on each axis.
            transform.rotation = Quaternion.Euler(transform.eulerAngles + startRot + new Vector3(Random.Range(-startRandomRot.x,startRandomRot.x),Random.Range(-startRandomRot.y,startRandomRot.y),Random.Range(-startRandomRot.z,startRandomRot.z)));

            myRigid.AddForce(startForce, ForceMode.Impulse);
        }

        else
        {
            // Each axis offset is pushed to at least a third of totalStartOffset so the effect
            // never starts right on its spawn point. For example, with 100, a roll of 10 becomes
            // 33.3, and -80 stays -80.
            float randX = Random.Range(-totalStartOffset, totalStartOffset);
            float randY = Random.Range(-totalStartOffset, totalStartOffset);

            // An effect that starts to the right has its mesh turned 180° about z, so it mirrors
            // one that starts on the left. A roll of exactly 0 takes the left branch.
            if(randX > 0)
            {
                randX = Mathf.Clamp(randX, totalStartOffset / 3, totalStartOffset);
                myMesh.transform.localEulerAngles = new Vector3(0, 0, 180f);
            }

            else
            {
                randX = Mathf.Clamp(randX, -totalStartOffset, -totalStartOffset / 3);
                myMesh.transform.localEulerAngles = new Vector3(0, 0, 0);
            }

            if(randY > 0)
            {
                randY = Mathf.Clamp(randY, totalStartOffset / 3, totalStartOffset);
            }

            else
            {
                randY = Mathf.Clamp(randY, -totalStartOffset, -totalStartOffset / 3);
            }

            transform.position = startPos + new Vector3(randX, randY, 0);
            lookPos = startPos + new Vector3(Random.Range(-lookPosOffset, lookPosOffset), Random.Range(-lookPosOffset, lookPosOffset), 0);
            transform.LookAt(lookPos);
        }
        
        if(doesForceAnimationState)
        {
            myAnimator.Play(moveAnimationState);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!isPhysicsForward)
        {
            // The target is 2 units ahead, so each step is deltaTime × moveSpeed, capped at 2. At
            // moveSpeed 60 and 0.016 s per frame, that is 0.96 units.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward * 2f, Time.deltaTime * moveSpeed);
            // Holding z at the spawn depth keeps the movement on the spawn plane even when forward
            // has a z part.
            transform.position = new Vector3(transform.position.x, transform.position.y, startPos.z);
        }
        
        // Because the lerp factor is deltaTime × scalerSpeed, the scale closes a share of the
        // remaining gap each frame. If that factor reaches 1, the scale snaps straight to endSize.
        myMesh.transform.localScale = Vector3.Lerp(myMesh.transform.localScale, Vector3.one * endSize, Time.deltaTime * scalerSpeed);
    }
}
