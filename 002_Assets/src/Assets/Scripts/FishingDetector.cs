/*
 * Reports the fishing floater's contact with water to the minigame manager: entering water
 * triggers a splash when allowed, and staying in it copies the flow direction, the flow speed and
 * the surface point.
 */
using UnityEngine;

public class FishingDetector : MonoBehaviour
{
    public MiniGameManager myMiniGameManager;
    
    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Water")
        {
            if (myMiniGameManager.allowSplash)
            {
                myMiniGameManager.FishingSplash();

            }
        }
        
    }

    void OnTriggerStay(Collider other)
    {
        // The flag is cleared on every stay callback and set again only for Water-tagged
        // colliders.
        this.myMiniGameManager.isFloaterInWater = false;

        if (other.tag == "Water")
        {
            this.myMiniGameManager.isFloaterInWater = true;

            Water myWater = other.GetComponent<Water>();
            this.myMiniGameManager.forceDir = myWater.waterFlowDirection;
            this.myMiniGameManager.forceStrength = myWater.waterFlowSpeed;
            this.myMiniGameManager.lastFloaterPos = new Vector3(this.transform.position.x, other.transform.position.y, this.transform.position.z);
        }
    }
}
