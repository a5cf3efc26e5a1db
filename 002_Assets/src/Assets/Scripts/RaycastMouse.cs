// A clickable object: a mouse or joypad ray that hits it reports its context (or its options slider slot) to the GameManager.
using UnityEngine;

public class RaycastMouse : MonoBehaviour
{
    public GameManager myGameManager;
    public string raycastContext;
    public string raycastAdditionalVar = "";
    public bool isOptions;
    public int optionsID;
    public int optionsXPos;
    public OptionsSlider mySlider;

    public void CatchRaycast(string _camRef)
    {
        // Finds the GameManager on first use when none was assigned in the inspector.
        if (myGameManager == null)
        {
            myGameManager = FindObjectOfType<GameManager>();
        }
        // Options objects report only their optionsID. Other objects report their context and
        // additional variable.
        if (isOptions)
        {
            myGameManager.ProcessRaycastClickOptions(optionsID, this);
        }
        else
        {
            myGameManager.ProcessRaycastClick(raycastContext, raycastAdditionalVar, this);
        }
    }
}
