/*
 * Holds the state of one on-screen text character or word: its physics parts, start and end
 * positions, color, and sizing and fade settings.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextChar : MonoBehaviour
{
    public Rigidbody myRigidbody;
    public BoxCollider myCollider;
    public Vector2 startLocation;
    public Vector2 endLocation;
    public Color myColor;

    public float enlargeSpeed;
    public float shrinkSpeed;
    public bool overShootSizing;
    public float shakeAmount;
    public float pauseAmount;
    public float sizeLerp;

    public bool isActive;
    public bool isDestroying;
    public bool isVisible;


    public string eventTag;
    public float additionalWidth;
    public GameManager myGameManager;
    private bool hasProcessedEvent;

    public TMPro.TextMeshProUGUI myText;    
    public float myAlphaColor;
    float speedFader;

    public HorizontalLayoutGroup myHoriGroup;
    public UnityEngine.UI.Image myBackingImage;
    public bool isActiveWord;

    /// <summary>
    /// Looks up the TextMeshPro component on the same object, replaces myText with it, and applies
    /// myColor.
    /// </summary>
    public void Process()
    {
        myText = GetComponent<TMPro.TextMeshProUGUI>();
        myText.color = myColor;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Each instance gets its own value between 2 and 3.
        speedFader = Random.Range(2f, 3f);
    }
}
