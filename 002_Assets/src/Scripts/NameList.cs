/*
 * Holds inspector-edited data: named lists of character sayings, plus title, first-name and
 * last-name lists with chance percentages and priority flags for building names; none of it is
 * read or changed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameList : MonoBehaviour
{
    [Header("Is This Global?")]
    public bool isGlobal;

    [System.Serializable]
    public class TextTags
    {
        public string textTagName;
        public List<string> textTagList = new List<string>();
    }

    [Header("Character Sayings")]
    public List<TextTags> allTextTags = new List<TextTags>();

    [Header("Naming Variables")]
    [Range(0,100f)]
    public float titleChancePercent;
    [Range(0,100f)]
    public float firstNameChancePercent;
    [Range(0,100f)]
    public float lastNameChancePercent;

    public bool hasTitlePriority;
    public bool hasFirstNamePriority;
    public bool hasLastNamePriority;

    [Header("Character Naming")]
    public List<string> titleList = new List<string>();
    public List<string> firstNameList = new List<string>();
    public List<string> lastNameList = new List<string>();
}
