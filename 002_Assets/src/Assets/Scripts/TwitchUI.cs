/*
 * Hosts the Twitch vote widgets and slides their container. Start records the container's resting
 * local position and hides the UI. Each frame the container then eases toward startPos plus
 * slideOffset while hasSlidOut is set, as TwitchChat does when voting is open, and eases back
 * otherwise. Clicks are forwarded to the chat's toggle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TwitchUI : MonoBehaviour
{
    public GameManager myGameManager;
    //new UI (reworked from old)
    public Image countdownImg;
    public GameObject twitchTextContainer;
    public GameObject errorIcon;

    public Image voteImage;

    public GameObject optionMount;

    public GameObject slideContainer;

    public bool hasSlidOut;
    private Vector3 startPos;

    public Vector3 slideOffset;

    private void Start()
    {
        startPos = slideContainer.transform.localPosition;
        gameObject.SetActive(false);
    }

    public void MouseClick()
    {
        // Skips the click when no game manager or chat is linked.
        if (myGameManager && myGameManager.mySaveManager.myTwitchChat)
        {
            myGameManager.mySaveManager.myTwitchChat.MouseClick();
        }
    }

    private void Update()
    {
        if (hasSlidOut)
        {
            slideContainer.transform.localPosition = Vector3.Lerp(slideContainer.transform.localPosition, startPos + slideOffset, Time.deltaTime * 22);
        }
        else
        {
            slideContainer.transform.localPosition = Vector3.Lerp(slideContainer.transform.localPosition, startPos, Time.deltaTime * 22);
        }
    }
}
