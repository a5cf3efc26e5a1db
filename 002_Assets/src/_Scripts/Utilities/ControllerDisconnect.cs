/*
 * Shows a warning screen when the last joystick disconnects and hides it when one reconnects,
 * using Rewired's static controller events. Show runs on every disconnect but acts only when no
 * joysticks remain. It then pauses the game and subscribes Hide, which unsubscribes itself, so
 * Hide runs once per warning.
 */
using TMPro;
using UnityEngine;
using Rewired;

public class ControllerDisconnect : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI warningText;

    //kicks in each time a controller is disconnected. show blackscreen if no controllers are found
    private void Awake()
    {
        ReInput.ControllerDisconnectedEvent += Show;
    }

    private void OnDestroy()
    {
        // Both handlers are removed because the static events would otherwise keep calling this
        // destroyed object. Removing Hide when it is not subscribed does nothing.
        ReInput.ControllerDisconnectedEvent -= Show;
        ReInput.ControllerConnectedEvent -= Hide;
    }

    public void Show(ControllerStatusChangedEventArgs args)
    {
        if (Rewired.ReInput.controllers.joystickCount == 0)
        {
            warningText.text = FindObjectOfType<SaveManager>().ReturnLookup("sentence", "controllerdisconnect");
            ReInput.ControllerConnectedEvent += Hide;
            FindObjectOfType<GameManager>().Pause();
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void Hide(ControllerStatusChangedEventArgs args)
    {
        transform.GetChild(0).gameObject.SetActive(false);
        ReInput.ControllerConnectedEvent -= Hide;
    }
}
