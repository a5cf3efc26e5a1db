/*
 * Shows, hides or labels scene objects based on save-game flags held by the GameManager's save
 * manager. Start finds the object named GAME_MANAGER, then either writes one flag's string into a
 * TextMeshPro label or runs CheckFlag once. With dynamic checking on, CheckFlag reruns on a timer.
 * Each list of flag names is an AND test that toggles this object or a group of objects.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CheckFlagObject : MonoBehaviour
{
    public GameManager myGameManager;
    public List<string> allChecks = new List<string>();
    public bool doesHideOnCheckSuccess;

    [System.Serializable]
    public class FlagHideCheck
    {
        public bool doesHideOnCheckSuccess;
        public List<string> allChecks = new List<string>();
        public List<GameObject> allHideObjs = new List<GameObject>();
    }

    [Header("Hide/Show Check")]
    public List<FlagHideCheck> allHideFlagChecks = new List<FlagHideCheck>();

    [Header("Set Text to String")]
    public bool doesSetTextToFlagString;
    public TextMeshPro myText;
    public string flagName;
    public string preFlagString;
    public string flagString;
    public string postFlagString;

    [Header("Dynamic Check")]
    public bool doesDynamicCheck;
    public float dynamicCheckFrequency;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find matches the exact name; if it returns null, the GetComponent call
        // throws, so the scene needs this object.
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();

        if (myGameManager)
        {
            // Text mode replaces the first flag check, and the label is set only here, not on
            // repeating checks.
            if (doesSetTextToFlagString)
            {
                if (myText)
                {
                    myText.text = preFlagString + myGameManager.mySaveManager.ReturnFlagString(flagName) + postFlagString;
                }
            }
            else
            {
                CheckFlag();

            }
        }

        if (doesDynamicCheck)
        {
            // The first call comes after dynamicCheckFrequency seconds, then repeats at that
            // interval; the method is named by string, so renaming CheckFlag breaks this.
            InvokeRepeating("CheckFlag", dynamicCheckFrequency, dynamicCheckFrequency);
        }

    }

    void CheckFlag()
    {
        if (myGameManager)
        {
            // With no flags listed, this object's own active state is left alone.
            if (allChecks.Count > 0)
            {
                bool passesAllChecks = true;
                foreach (string s in allChecks)
                {
                    if (myGameManager.mySaveManager.CheckFlag(s) == false)
                    {
                        passesAllChecks = false;
                        break;
                    }
                }

                if (passesAllChecks == true)
                {
                    // Example: all flags set and doesHideOnCheckSuccess false gives
                    // SetActive(true); one missing flag gives SetActive(false).
                    gameObject.SetActive(!doesHideOnCheckSuccess);
                }
                else
                {
                    gameObject.SetActive(doesHideOnCheckSuccess);
                }
            }

            foreach (FlagHideCheck fhc in allHideFlagChecks)
            {
                bool passesAllHideChecks = true;
                foreach(string s in fhc.allChecks)
                {
                    if (myGameManager.mySaveManager.CheckFlag(s) == false)
                    {
                        passesAllHideChecks = false;
                        break;
                    }
                }

                // An empty group list passes; doesHide goes straight to SetActive, so true
                // activates the group's objects.
                bool doesHide = false;

                if (passesAllHideChecks == true)
                {
                    doesHide = !fhc.doesHideOnCheckSuccess;
                }
                else
                {
                    doesHide = fhc.doesHideOnCheckSuccess;
                }

                foreach (GameObject g in fhc.allHideObjs)
                {
                    // Unassigned or destroyed entries are skipped.
                    if (g)
                    {
                        g.SetActive(doesHide);
                    }
                }
            }
        }
    }
}
