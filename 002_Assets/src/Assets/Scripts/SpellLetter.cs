/*
 * Drives one letter tile each frame from its public flags, with no internal state machine. The
 * isMemory flag picks white or black text and sets two shader floats. hasRevealed shows or hides
 * the text while its alpha eases toward opaque or transparent. Items glide toward itemBasePos;
 * other tiles ease toward a scale built from three factors, which RevealPulse briefly raises.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpellLetter : MonoBehaviour
{
    public TextMeshProUGUI myText;
    public TextMeshProUGUI myGuessText;
    public Renderer myRend;
    public Color myColor;
    public CharacterHUD myChar;
    public string myBaseText;
    public bool hasBeenFilled;
    public GameObject myBacking;
    public Image enemyBacking;

    public bool hasRevealed;
    public bool isHPLetter;
    public bool isItem;
    public Vector3 itemBasePos;
    public bool isScalingIn;
    public bool isMurderWord;

    public Vector3 baseScale;
    public Vector3 basePos;
    public float additionalScale;
    public float pulseScale;
    public bool isMemory;

    void Start()
    {
        // Starting at 1 keeps the scale target at baseScale times additionalScale until a pulse
        // runs.
        pulseScale = 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (isMurderWord)
        {
            if (hasRevealed)
            {
                myGuessText.enabled = false;
            }
        }

        if (isMemory)
        {
            myColor = Color.white;
            myRend.material.SetFloat("_colorone" , 0);
            myRend.material.SetFloat("_colortwo" , 0.7f);
        }
        else
        {
            myColor = Color.black;
            myRend.material.SetFloat("_colorone" , 1);
            myRend.material.SetFloat("_colortwo" , 0);
        }


        if (hasRevealed)
        {
            myText.gameObject.SetActive(true);
            // Lerp by deltaTime*4 closes a share of the remaining gap each frame, about 6.7% at 60
            // fps, giving an easing curve.
            myText.color = Color.Lerp(myText.color, new Color(myColor.r, myColor.g, myColor.b, 1), Time.deltaTime*4);

        }
        else
        {
            // The object is hidden at once, so the fade toward alpha 0 is not seen, but a later
            // reveal fades in from whatever alpha was reached.
            myText.gameObject.SetActive(false);
            myText.color = Color.Lerp(myText.color, new Color(myColor.r, myColor.g, myColor.b, 0), Time.deltaTime*4);
        }

        if (isItem)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, itemBasePos, Time.deltaTime * 3);
        
        }

        else
        {
            // Example: baseScale 1, additionalScale 1 and a pulse of 1.2 give a target of 1.2. If
            // additionalScale is 0, the tile shrinks to nothing.
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale * additionalScale*pulseScale, Time.deltaTime * 12);
        }

    }

    public void UpdateVisuals()
    {
        myText.text = myText.text.ToUpper();
    }

    public void RevealPulse()
    {
        StartCoroutine(DelayedRevealPulse());
    }

    IEnumerator DelayedRevealPulse()
    {
        // Overlapping pulses run side by side, and the first one to finish resets the scale to 1.
        pulseScale = 1.2f;

        yield return new WaitForSeconds(0.15f);

        pulseScale = 1.0f;

    }


}
