/*
 * Each frame, eases the object toward targetPos while lerping in and toward startPos while lerping
 * out; if both flags are set, both pulls apply in the same frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Vehicle : MonoBehaviour
{
    public string vehicleName;

    public Vector3 startPosOffset;
    public Vector3 targPosOffset;
    public Vector3 startPos;
    public Vector3 targetPos;

    public bool isLerpingIn;
    public bool isLerpingOut;

    public float moveSpeed;

    private void Update()
    {
        if(isLerpingIn)
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime*moveSpeed);
        if(isLerpingOut)
            transform.position = Vector3.Lerp(transform.position, startPos, Time.deltaTime * moveSpeed);
    }
}
