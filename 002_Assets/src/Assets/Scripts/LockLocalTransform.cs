using UnityEngine;

public class LockLocalTransform : MonoBehaviour
{
    public Vector3 startPos;
    public Quaternion startRot;
    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;
        startRot = transform.localRotation;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        transform.localPosition = startPos;
        transform.localRotation = startRot;
    }
}
