/*
 * Animates the color and font size of a word's first character each frame by easing toward
 * targets. FadeIn starts a timeline: the text is reset to black at size 28, eases toward white at
 * size 32 for one second, then eases to black at size 24. A word whose myWord is empty deactivates
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TextWord : MonoBehaviour
{
    public string myWord;
    public List<TextChar> allMyChars = new List<TextChar>();
    public bool isHidden;
    public bool isScript;
    public bool isActive;
    public string scriptString;
    public int wordGroup;
    public string originalWord;
    public TextMeshProUGUI myTextMesh;
    public GameManager myGameManager;

    public int myDangerLetter;
    public bool hasDangerLetter;
    public Color targColor;
    public Color myColor;

    public bool overrideScale;
    public float targTextScale;
    public float actualTextScale;

    public void FadeIn()
    {
        StartCoroutine("FadeInDelayed");
    }

    IEnumerator FadeInDelayed()
    {
        myColor = Color.black;
        targColor = Color.white;
        // Auto sizing is turned off so the fontSize written in Update takes effect.
        allMyChars[0].myText.enableAutoSizing = false;
        actualTextScale = 28f;
        targTextScale = 32f;

        overrideScale = true;
        yield return new WaitForSeconds(1f);

        targColor = Color.black;
        targTextScale = 24f;

        yield break;
    }

    private void Update()
    {
        myColor = Color.Lerp(myColor, targColor, Time.deltaTime * 4f);
        if (allMyChars[0] != null)
        {
            allMyChars[0].myText.color = myColor;

            // Only FadeIn sets overrideScale, so words never faded keep their own size.
            if (overrideScale)
            {
                actualTextScale = Mathf.Lerp(actualTextScale, targTextScale, Time.deltaTime * 4f);
                allMyChars[0].myText.fontSize = actualTextScale;
            }

        }

        if (myWord == "")
        {
            gameObject.SetActive(false);
        }
    }
}
