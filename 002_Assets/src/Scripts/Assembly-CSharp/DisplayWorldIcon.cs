/*
 * Spins an object about its own position every frame. When the object is flagged as a card, it
 * also fills in its name texts, effect texts and head texture once at start, taking them from the
 * matching monster card held by the scene's game manager.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DisplayWorldIcon : MonoBehaviour
{
    private Quaternion startRot;
    private Quaternion currRot;

    /// <summary>
    /// Degrees turned per frame rather than per second, so the spin speed rises and falls with the
    /// frame rate.
    /// </summary>
    public float angle;

    public Vector3 axis;

    [HideInInspector]
    private GameManager myGameManager;

    public bool isCard = false;
    public string cardDetectionName;                    //PASSED IN FROM MINIGAMEMANAGER SCRIPT CARDS
    public List<TextMeshPro> nameText = new List<TextMeshPro>();
    public List<TextMeshPro> effectText = new List<TextMeshPro>();
    public Renderer cardRend;
    private void Start()
    {
        startRot = transform.rotation;

        //IF THIS IS A CARD, GENERATE IT....
        if (isCard)
        {
            // Only cards look up the manager; a non-card object never needs it.
            myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
            if (myGameManager)
            {
                foreach (var item in myGameManager.myMiniGameManager.allMonsterCards)
                {
                    // Every card whose detection name matches is applied, so with duplicates the
                    // last match wins; with no match, the texts and texture keep their scene
                    // values.
                    if (item.detectionName == cardDetectionName)
                    {
                        foreach (var display in nameText)
                        {
                            display.text = item.translatedName.ToUpper();
                        }

                        foreach (var display in effectText)
                        {
                            display.text = item.cardEndEffectDesc;
                        }

                        cardRend.material.SetTexture("_HeadTexture", item.cardTexture);
                    }
                }
            }
        }
    }
    private void Update()
    {
        transform.RotateAround(transform.position, axis, angle); //WHILE PERPENDICULAR, TRANSFORM.ROTATE DOES NOT WORK BECAUSE ITS NOT ON ROT AXIS
    }


  



}
