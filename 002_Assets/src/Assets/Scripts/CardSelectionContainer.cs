/*
 * Animates one selectable icon. UpdateContainer sets the text colour, the icon scale and tint, and
 * the backing's scale and spin from isActive and isHighlighted. It does not run on its own, so
 * other code must call it each frame. Once a second, SlowLoop picks a new random tilt, and
 * UpdateContainer drifts the icon's sub object slowly toward it.
 */
using TMPro;
using UnityEngine;

public class CardSelectionContainer : MonoBehaviour
{
    public GameObject meshObject;
    public TextMeshPro myText;
    public string baseText;
    public string displayText;
    public bool isActive;
    public GameObject myIcon;
    public Renderer iconRend;
    public GameObject myIconSub;
    public GameObject myIconBacking;
    public bool isHighlighted;

    /// <summary>
    /// Grows by 10 degrees per second while the container is active and is never reset.
    /// </summary>
    float backingRot;
    float highlightScaleLerp;
    Vector3 targRot;

    private void Start()
    {
        // The first call runs after one second, so Start also calls SlowLoop directly and snaps
        // the sub object to that tilt. Without this, the first second would ease from an unset
        // target.
        InvokeRepeating("SlowLoop", 1, 1);
        myIconSub.transform.localRotation = Quaternion.Euler(new Vector3(76, 0, 0));
        SlowLoop();
        myIconSub.transform.localRotation = Quaternion.Euler(targRot);
    }

    void SlowLoop()
    {
        targRot = new Vector3(76, 0, Random.Range(-20f, 20f));
    }

    public void UpdateContainer()
    {
        // The highlight offset is added to the icon's base scale. An active icon tends toward 0.9
        // when not highlighted and 1.25 when highlighted; an inactive icon tends toward 0.3 and
        // 0.65.
        float targHighlight = -0.1f;
        if (isHighlighted)
        {
            targHighlight = 0.25f;
            myText.color = Color.white;
        }
        else
        {
            myText.color = new Color(0.8f, 0.8f, 0.8f, 1);
        }
        highlightScaleLerp = Mathf.Lerp(highlightScaleLerp, targHighlight, Time.deltaTime * 15f);
        myIconSub.transform.localRotation = Quaternion.Lerp(myIconSub.transform.localRotation, Quaternion.Euler(targRot), Time.deltaTime * 0.5f);
        if (isActive)
        {
            myIcon.transform.localScale = Vector3.Lerp(myIcon.transform.localScale, Vector3.one * (1 + highlightScaleLerp), Time.deltaTime * 12);
            myIconBacking.transform.localScale = Vector3.Lerp(myIconBacking.transform.localScale, Vector3.one * 0.5f, Time.deltaTime * 22);
            myIconBacking.transform.localRotation = Quaternion.Euler(new Vector3(76, 0, -backingRot));
            backingRot += Time.deltaTime * 10;
            // Whatever this sets is replaced at once by the highlight branch below.
            iconRend.material.SetColor("_Tint", new Color(1, 1, 1, 1));
            if (isHighlighted)
            {
                iconRend.material.SetColor("_Tint", new Color(1f, 1f, 1f, 1));
            }
            else
            {
                iconRend.material.SetColor("_Tint", new Color(0.7f, 0.7f, 0.7f, 1));
            }
        }
        else
        {
            myIcon.transform.localScale = Vector3.Lerp(myIcon.transform.localScale, Vector3.one * (0.4f + highlightScaleLerp), Time.deltaTime * 12);
            myIconBacking.transform.localScale = Vector3.Lerp(myIconBacking.transform.localScale, Vector3.zero, Time.deltaTime * 22);
            iconRend.material.SetColor("_Tint", new Color(0.2f, 0.2f, 0.2f, 1));
        }
    }
}
