/*
 * Slides a door grate along its local x axis. Close snaps the grate to upPos and sets isClosing,
 * and from then on Update eases it toward downPos. While isClosing is false, Update eases it back
 * toward upPos.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class CloseDoor : MonoBehaviour
{
    public GameObject doorGrate;
    public GameManager myGameManager;
    public string closeAudioPool;
    public float upPos;
    public float downPos;
    public bool isClosing;

    public void Close()
    {
        isClosing = true;
        // Only x is forced to upPos, so the closing slide always starts from the open position; y
        // and z are kept.
        doorGrate.transform.localPosition = new Vector3(upPos, doorGrate.transform.localPosition.y, doorGrate.transform.localPosition.z);
    }

    // Update is called once per frame
    void Update()
    {
        if(isClosing == true)
        {
            // Each frame moves deltaTime * 0.5 of the remaining gap, about 0.8% at 60 fps. The
            // grate therefore slows as it nears the target and never lands exactly on it.
            doorGrate.transform.localPosition = Vector3.Lerp(doorGrate.transform.localPosition, new Vector3(downPos, doorGrate.transform.localPosition.y, doorGrate.transform.localPosition.z), Time.deltaTime * 0.5f);
        }
        else
        {
            doorGrate.transform.localPosition = Vector3.Lerp(doorGrate.transform.localPosition, new Vector3(upPos, doorGrate.transform.localPosition.y, doorGrate.transform.localPosition.z), Time.deltaTime * 0.5f);
        }
    }
}
