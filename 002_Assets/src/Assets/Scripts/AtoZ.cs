/*
 * Activates a list of letters one at a time up to a count, and eases a scaler back to normal size
 * after an alert pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtoZ : MonoBehaviour
{
    public string myText;
    public int myCount;
    public List<AnimatedLetter> allAnimatedLetters = new List<AnimatedLetter>();
    public GameObject mainScaler;

    public void UpdateVisuals(float _delayTime)
    {
        StartCoroutine(DelayedUpdateVisuals(_delayTime));
    }

    private IEnumerator DelayedUpdateVisuals(float _delayedTime)
    {
        int count = 0;
        foreach (AnimatedLetter a in allAnimatedLetters)
        {
            // Indexes 0 through myCount stay active, so a myCount of 3 shows four letters; each
            // toggle waits _delayedTime.
            if (count > myCount)
            {
                a.gameObject.SetActive(false);
            }
            else
            {
                a.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(_delayedTime);
            count++;
        }
    }

    void Update()
    {
        // Clamped every frame so the count stays in 0–99.
        myCount = Mathf.Clamp(myCount, 0, 99);
        mainScaler.transform.localScale = Vector3.Lerp(mainScaler.transform.localScale, Vector3.one, Time.deltaTime * 5);
    }

    public void Alert()
    {
        // A sudden jump to 1.5 that Update eases back to 1 at rate 5.
        mainScaler.transform.localScale = Vector3.one * 1.5f;
    }
}
