using System.Collections.Generic;
using UnityEngine;
using TMPro;

/**
 * The MacroMapContainer objects represent a map matrix for different character sprites of a Macro Map
 * */
public class MacroMapContainer : MonoBehaviour
{
    public GameManager myGameManager;
    public GameObject myBacking;

    [System.Serializable]
    public class MacroNodes
    {
        public GameObject macroNodeObj;
        public float rotOffset;
        public bool blockArrow;
        [Range(0, 1)] public float colorProfileBlendAmount;
        public List<string> allMapNames = new List<string>();
        public string myColorProfile = "default";
    }

    /**
     * The TextNodes are intended for static maps that belong to a place on the Macro Map
     * If a text object is set to be static, the object will display the name of the asset instead;
     * */
    [System.Serializable]
    public class TextNodes
    {
        public GameObject myHideObject;
        public TextMeshPro myText;
        public string locationName;
        public bool doesJustDisplayNameStatic;
        public string staticName;

    }

    /// <summary>
    /// Colour profile name used when no node sets its own.
    /// </summary>
    public string myBaseColor = "default";

    /*The main location list to render*/
    public List<MacroNodes> allMacroNodes = new List<MacroNodes>();
    public List<TextNodes> allTextNodes = new List<TextNodes>();

    /// <summary>
    /// Static text nodes are always shown. Other nodes show only once the overworld reports their
    /// location revealed, and are hidden otherwise. Both branches look up the displayed text by
    /// staticName, not locationName. myHideObject must be set on every node, since only myText is
    /// null-checked.
    /// </summary>
    public void ShowMap()
    {
        foreach (TextNodes targ in allTextNodes)
        {
            if (targ.doesJustDisplayNameStatic)
            {
                targ.myHideObject.gameObject.SetActive(true);
                if (targ.myText)
                {
                    targ.myText.text = myGameManager.mySaveManager.ReturnLookup("worldtext", targ.staticName);
                }
            }
            else
            {
                if (myGameManager.myOverworld.hasRevealedLocation(targ.locationName))
                {
                    targ.myHideObject.gameObject.SetActive(true);
                    if (targ.myText)
                    {
                        targ.myText.text = myGameManager.mySaveManager.ReturnLookup("worldtext", targ.staticName);
                    }
                }
                else
                {
                    targ.myHideObject.gameObject.SetActive(false);
                }
            }
        }
    }
}
