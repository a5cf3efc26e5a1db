/*
 * Stores a list of named groups, each linking a group name to a NameList reference, set up in the
 * Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameListManager : MonoBehaviour
{
    public GameManager myGameManager;

    [System.Serializable]
    public class NameListGroup
    {
        public string groupName;
        public NameList storedNameList;
    }

    public List<NameListGroup> allNameListGroups = new List<NameListGroup>();
}
