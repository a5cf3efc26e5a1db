/*
 * Redraws the quest text each frame, at full opacity when isCurrent is set and at half opacity
 * otherwise.
 */
using UnityEngine;
using TMPro;

public class ClickableQuestDisplay : MonoBehaviour
{
    public TextMeshProUGUI myText;
    public GameManager myGameManager;
    public bool isCurrent;

    public void Activated()
    {

    }

    void Update()
    {
        if(isCurrent == true)
        {
            myText.color = new Color(1, 1, 1, 1);
        }
        else
        {
            myText.color = new Color(1, 1, 1, 0.5f);
        }
    }
}
