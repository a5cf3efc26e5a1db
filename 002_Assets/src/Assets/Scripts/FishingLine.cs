/*
 * Places three nodes each LateUpdate along a line between two transforms. The two end nodes follow
 * the points, and the middle node sits at their midpoint offset vertically by fallDampen; all
 * three share one fixed rotation.
 */
using UnityEngine;

public class FishingLine : MonoBehaviour
{
    public Transform transformPointA;
    public Transform transformPointB;
    public GameObject targetNode;
    public GameObject midNode;
    public GameObject startNode;
    public float wobbleMulti;
    public float fallDampen;
    public float fallDampenTarg;
    public float lineLerpSpeed;
    public Vector3 rotAngle;

    // Update is called once per frame
    void LateUpdate()
    {
        // fallDampen eases toward fallDampenTarg so the sag changes smoothly, and lineLerpSpeed
        // itself drifts toward 1 at the end of each call.
        this.fallDampen = Mathf.Lerp(this.fallDampen, this.fallDampenTarg, Time.deltaTime * lineLerpSpeed);
        this.startNode.transform.position = this.transformPointA.position;
        this.midNode.transform.position = ((this.transformPointA.position + this.transformPointB.position) / 2f) + new Vector3(0f, this.fallDampen, 0f);
        this.targetNode.transform.position = this.transformPointB.position;

        this.startNode.transform.rotation = Quaternion.Euler(rotAngle);
        this.midNode.transform.rotation = Quaternion.Euler(rotAngle);
        this.targetNode.transform.rotation = Quaternion.Euler(rotAngle);

        this.lineLerpSpeed = Mathf.Lerp(this.lineLerpSpeed, 1f, Time.deltaTime);
    }
}
