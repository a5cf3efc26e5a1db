/*
 * Eases a menu's middle object each frame toward open or closed scale and position; after enough
 * closed time it shrinks away entirely, and MiniOpen adds a decaying dip to the open scale.
 */
using UnityEngine;

public class MenuScrollController : MonoBehaviour
{
    public GameObject middleObj;
    public GameObject leftMount;
    public GameObject rightMount;
    public float middleObjScaleSize;
    public bool isOpen;

    public float openVal;
    public Vector3 openPos;
    public Vector3 closedPos;

    public float finalCounter;
    public bool isDisapearing;
    public float finalScaler;

    Vector3 baseScale;

    public float addScaler;

    Vector3 rollScale;

    public GameObject worldTextMount;

    void Start()
    {
        baseScale = transform.localScale;

        middleObj.transform.localPosition = closedPos;
    }

    void Update()
    {
        middleObj.transform.localScale = new Vector3(1,middleObjScaleSize,1) * finalScaler;

        // Decays the MiniOpen dip; at 60 fps t is 0.2, so 0.5 becomes 0.4.
        addScaler = Mathf.Lerp(addScaler,0,Time.deltaTime * 12);

        if(isOpen)
        {

            // Subtracting the dip briefly pulls the open scale below openVal.
            middleObjScaleSize = Mathf.Lerp(middleObjScaleSize,openVal - addScaler,Time.deltaTime * 4);
            middleObj.transform.localPosition = Vector3.Lerp(middleObj.transform.localPosition,openPos,Time.deltaTime * 7);

            isDisapearing = false;
            finalScaler = 1;
        } else {

             middleObjScaleSize = Mathf.Lerp(middleObjScaleSize, 0.1f, Time.deltaTime * 5);
             middleObj.transform.localPosition = Vector3.Lerp(middleObj.transform.localPosition,closedPos,Time.deltaTime * 7);

             finalCounter += 1 * Time.deltaTime;

             // Closed time past one second starts shrinking all axes toward zero.
             if (finalCounter > 1)
                isDisapearing = true;

             if (isDisapearing)
                finalScaler = Mathf.Lerp(finalScaler,0,Time.deltaTime * 2);
        }
    }

    public void MiniOpen()
    {
        // Update subtracts this from the open target, then decays it.
        addScaler = 0.5f;
    }
}
