/*
 * Moves a highlight image onto the selected entry of a list of menu backers and animates it.
 * Refresh clamps currentMount and marks one enabled backer active, restarting the fade-in. While
 * isActive, Update follows that backer, fades the image in and eases its scale toward a target
 * that Pulse re-rolls each second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoypadSelector : MonoBehaviour
{
    public int currentMount;
    public bool isActive;
    public List<MenuBacker> allBackers = new List<MenuBacker>();

    public Image myImg;
    public float scaleTarg;
    public float alphaBlend;

    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("Pulse", 1, 1);

        scaleTarg = Random.Range(1, 0.7f);
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * scaleTarg, Time.deltaTime * 2);
    }


    /// <summary>
    /// currentMount counts enabled backers only: with backers A, disabled B and C, and currentMount
    /// 5, it clamps to 1 and C becomes active.
    /// </summary>
    public void Refresh()
    {

        foreach (MenuBacker backer in allBackers)
        {
            backer.isActive = false;
        }
        if (currentMount < 0)
        {
            currentMount = 0;
        }
        int lastIndex = 0;
        foreach (MenuBacker backer in allBackers)
        {

            if (!backer.isDisabled)
            {
                lastIndex += 1;
            }
        }
        if (currentMount >= lastIndex)
        {
            // With no enabled backers this gives 0, and the loop below activates no backer.
            currentMount = Mathf.Max(lastIndex - 1, 0);
        }
        int targIndex = 0;
        foreach (MenuBacker backer in allBackers)
        {
            if (targIndex == currentMount && !backer.isDisabled)
            {
                backer.isActive = true;
            }
            if (!backer.isDisabled)
            {
                targIndex += 1;
            }
        }
        alphaBlend = 0;
    }

    void Pulse()
    {
        if (isActive)
        {
            scaleTarg = Random.Range(1, 0.7f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            transform.position = allBackers[currentMount].transform.position;

            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * scaleTarg, Time.deltaTime * 2);

            myImg.color = new Color(1, 1, 1, alphaBlend);
            // The zeroed alphaBlend from Refresh climbs toward 1 here, so each new selection fades
            // in.
            alphaBlend = Mathf.Lerp(alphaBlend, 1, Time.deltaTime * 3);
            myImg.enabled = true;
        }
        else
        {
            myImg.enabled = false;
        }

      
    }
}
