/*
 * Displays one vote option's share. Each frame the bar fill eases toward currPercent, read on a
 * 0–100 scale, while the label shows currPercent rounded to one decimal.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TwitchText : MonoBehaviour
{
    public TextMeshProUGUI myTextObj;
    public TextMeshProUGUI myPercentObj;

    public string myText;

    public Image forwardImg;
    public Image backingImg;

    public float currPercent;

    public float myVotes;
    public float totalVotes;

    public float PercentLerp;
    private void Update()
    {
        //change percent voting
        PercentLerp = Mathf.Lerp(PercentLerp, currPercent, Time.deltaTime * 5);
        myPercentObj.text = System.Math.Round(currPercent,1) + "%";

        forwardImg.fillAmount = PercentLerp / 100;
    }
}
