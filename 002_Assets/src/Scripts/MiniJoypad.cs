/*
 * Holds the parts of a small on-screen key or button prompt. On start it finds the game manager,
 * picks up an optional description label, then passes itself to the menu manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiniJoypad : MonoBehaviour
{
    public GameManager myGameManager;

    public Image myBacking;
    public Image forwardSprite;
    public TextMeshProUGUI myText;
    public bool doesBlockJoyKeySwapping;
    public bool isJoypad;
    public bool isSpeech;

    public TextMeshProUGUI mySpeechText;
    public GameObject speechObject;
    public string keyName;
    public float textScaler = 1.0f;

    public TextMeshProUGUI orExtra;
    public bool useOr;
    public TextMeshProUGUI myKeyDesc;

    void Start()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
        
        Transform myDesc = gameObject.transform.Find("KEYNAME");
        // The KEYNAME child is optional. When it is absent, myKeyDesc keeps whatever reference was
        // set in the Inspector.
        if(myDesc)
        {
            myKeyDesc = myDesc.gameObject.GetComponent<TextMeshProUGUI>();
        }

        // This runs last, so the description label is already looked up when the menu manager
        // receives this button.
        myGameManager.myMenuManager.ProcessMiniButton(this);
    }
}
