/*
 * Picks the letters an enemy's shield blocks and builds the localized hint text that names them.
 * UpdateShieldWildcards first passes fixed shield letters through the save manager's word lookup.
 * It then fills "?" slots with a random non-important letter and "*" slots with a random vowel,
 * skipping any letter already in allBlockedLetters. Each slot's text shows its letter in upper
 * case, and the enemy's specialText is rewritten before UpdateSubText refreshes it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EnemyShield : MonoBehaviour
{
    public List<ShieldLetter> allShieldLetters = new List<ShieldLetter>();
    public GameObject shieldMainBacking;
    public string myShieldAudio;
    public Rigidbody myRigid;
    public TextMeshPro myOrText;
    /// <summary>
    /// Letters already given to wildcard slots on this shield. Nothing clears it, so later calls
    /// keep excluding earlier picks and the candidate pool can shrink to nothing.
    /// </summary>
    private List<string> allBlockedLetters = new List<string>();

    [System.Serializable]
    public class ShieldLetter
    {
        public bool isShieldLetterActive;
        public string myShieldChar;
        public GameObject myShieldObj;
        public TextMeshPro myShieldText;
        public Color shieldTextColor;

    }

    public void RandomizeShieldLetters()
    {

    }

    public void UpdateShieldWildcards(Enemy _myEnemy)
    {
        List<string> foundLetters = new List<string>();
        List<string> displayLetters = new List<string>();
        if (_myEnemy)
        {
            // Update or text
            if (myOrText)
            {
                // The "or" label uses the same word lookup as the letter lists, upper-cased.
                myOrText.text = _myEnemy.myGameManager.mySaveManager.ReturnLookup("word", "or").ToUpper();
            }


            // First loop to translate fixed letters
            foreach (EnemyShield.ShieldLetter myShield in allShieldLetters)
            {
                // The test excludes only "?", so "*" slots also go through this lookup, and their
                // char becomes the lower-cased result. specialText is overwritten for each
                // matching slot, so only the last fixed letter's sentence survives unless a
                // wildcard branch below replaces it.
                if(_myEnemy.myGameManager && myShield.myShieldChar != "?")
                {
                    print("using sheild letter override");
                    myShield.myShieldChar = _myEnemy.myGameManager.mySaveManager.ReturnLookup("word", myShield.myShieldChar).ToLower();
                    _myEnemy.specialText = _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence", "shield blocks any") + "  " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + " " + myShield.myShieldChar.ToUpper() + " " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + "  " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence", "letters!");
                }
            }


            // update letters randomly
            foreach (EnemyShield.ShieldLetter myShield in allShieldLetters)
            {
                if (_myEnemy.myGameManager && myShield.myShieldChar == "?" && _myEnemy.myGameManager.mySpellManager)
                {
                    // assign all non important letters as options
                    foundLetters.Clear();
                    // Candidates are the characters of this string that are not already blocked,
                    // so letters taken by earlier slots in this call or earlier calls are
                    // excluded.
                    string allLettersString = _myEnemy.myGameManager.myTextManager.ReturnAllAtoAZNonImportant();
                    for (int i = 0; i <= allLettersString.Length - 1; i++)
                    {
                        char tempChar = allLettersString[i];
                        if (allBlockedLetters.Contains(tempChar.ToString()) == false)
                        {
                            foundLetters.Add(tempChar.ToString());
                        }
                    }


                    // assign letter - new mode 
                    if (foundLetters.Count > 0)
                    {
                        
                        // The int overload of Random.Range excludes its upper bound, so with 3
                        // candidates the index is 0, 1 or 2. The pick is blocked at once so later
                        // slots cannot repeat it.
                        string foundLetterFromList = foundLetters[Random.Range(0, foundLetters.Count)];
                        myShield.myShieldChar = foundLetterFromList;
                        allBlockedLetters.Add(foundLetterFromList);
                        displayLetters.Add(foundLetterFromList);
                    }
                }

                // update any vowel
                if (_myEnemy.myGameManager && myShield.myShieldChar == "*" && _myEnemy.myGameManager.mySpellManager)
                {
                    // assign all vowels as options
                    foundLetters.Clear();
                    string allLettersString = _myEnemy.myGameManager.myTextManager.ReturnAllAtoZVowel();
                    for (int i = 0; i <= allLettersString.Length - 1; i++)
                    {
                        char tempChar = allLettersString[i];
                        if (allBlockedLetters.Contains(tempChar.ToString()) == false)
                        {
                            foundLetters.Add(tempChar.ToString());
                        }
                    }

                    // assign letter - new mode 
                    if (foundLetters.Count > 0)
                    {
                        string foundLetterFromList = foundLetters[Random.Range(0, foundLetters.Count)];
                        myShield.myShieldChar = foundLetterFromList;
                        allBlockedLetters.Add(foundLetterFromList);
                        displayLetters.Add(foundLetterFromList);
                    }
                }

                // update text
                myShield.myShieldText.text = myShield.myShieldChar.ToUpper();
            }


            // Update enemy sub text
            if (foundLetters.Count == 1)
            {
                _myEnemy.specialText = _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence", "shield blocks any") + " " + displayLetters[0].ToUpper() + "  " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence","letters!");
            }
            if (foundLetters.Count > 1)
            {
                string templist = "";
                int i = 0;
                // Each letter is wrapped in the leftq01/rightq01 quote lookups and followed by the
                // "or" lookup. The counter i marks the final letter, which gets no trailing "or".
                // For picks b and e this gives roughly ' «b»  or  «e»'.
                foreach (string letter in displayLetters)
                {
                    i++;
                    if (i == displayLetters.Count)
                    {
                        templist = templist + " " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + letter + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "rightq01");
                    }
                    else
                    {
                        templist = templist + " " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + letter + _myEnemy.myGameManager.mySaveManager.ReturnLookup("quote", "rightq01") + "  " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("word", "or") + " ";
                    }
                }
                // The whole list is upper-cased, including the translated quotes and "or" words.
                _myEnemy.specialText = _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence", "shield blocks any") + " " + templist.ToUpper() + "  " + _myEnemy.myGameManager.mySaveManager.ReturnLookup("sentence", "letters!");
            }

            // Refresh sub text
            _myEnemy.UpdateSubText();
        }


    }
}
