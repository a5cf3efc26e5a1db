/*
 * Loads the Dictionary_ENG text asset through the game manager and keeps one list entry per line,
 * then sets hasInit.
 */
using System.Collections.Generic;
using UnityEngine.Scripting;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;

public class WordDictionary : MonoBehaviour
{
    string fileContents;
    [HideInInspector]
    string[] fileLines;

    public bool hasInit;
    public GameManager myGameManager;
    public List<string> allDictionary = new List<string>();

    public void InitializeDictionaryArray()
    {
        // Splitting on the newline character alone leaves any carriage return at the end of each
        // line, and a trailing newline adds an empty last entry.
        string[] stringArray = myGameManager.ReturnLoadable("Dictionary_ENG").targetFile.text.Split("\n"[0]);
        fileLines = stringArray;
        hasInit = true;
        allDictionary.Clear();
        foreach (string s in fileLines)
        {
            allDictionary.Add(s);
        }
    }
}
