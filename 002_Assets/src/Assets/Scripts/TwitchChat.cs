/*
 * Runs a chat-vote round. NewMessage filters each Twitch chat message into a short vote string and
 * records it per viewer in allVoteData. ReOrderList then sorts the options and lays them out on
 * screen. Update drains a countdown while any vote exists, and when it reaches zero EnterKey
 * submits the top-ranked string to the text manager, then reopens or closes voting.
 * RestartCountdown wipes all options and sets whether votes are accepted; Process, mouse clicks, a
 * Rewired button, movement and EnterKey all reach it. Nothing in RestartCountdown or EnterKey runs
 * until Process has set hasSetup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static TMPro.TMP_Dropdown;

/*
 * This script is the main logic for twitch voting.
 * TwitchChat just add votes and determines how to handle displaying them, as well as how they get ranked.
 */

public class TwitchChat : MonoBehaviour
{
    public GameManager myGameManager;
    public TwitchIRC myIRC;
    /// <summary>
    /// isActive gates all per-frame work in Update.
    /// </summary>
    public bool isActive;
    /// <summary>
    /// Runs from 1 down to 0 and doubles as the fill amount of the countdown image.
    /// </summary>
    public float countdown;
    public bool isCountingDown;
    /// <summary>
    /// Each frame countdown drops by deltaTime / countdownSpeed, so a countdownSpeed of 5 empties a
    /// full countdown in 5 seconds.
    /// </summary>
    public float countdownSpeed;
    public bool doesTypingReset;
    /// <summary>
    /// Only checked by MovementResetCountdown.
    /// </summary>
    public bool doesMovementReset;

    [Header("Twitch Settings")]
    public float textOffsetter;
    public GameObject twitchTextPrefab;
    public bool isAllowingVote;//can viewers vote this round?
    public bool alwaysAllowVote;//does it reset after every vote?
    public bool allowSameVoting;//can one user vote multiple times in one round?
    public int maxVotesVisible;//only show the top X strings
    public float yOffset;

    public bool hasSetup;

    public void Process(bool _isActiveOnLoad)
    {
        // When Twitch is off in the saved settings, the UI is hidden and hasSetup stays false, so
        // later countdown resets and submissions do nothing.
        if (myGameManager.mySaveManager.twitchOn == false)
        {
            myGameManager.myTwitchUI.gameObject.SetActive(false);
            return;
        }

        if (!hasSetup)
        {
            if (_isActiveOnLoad)
            {
                isActive = true;
                isAllowingVote = true;
            }

            if (isActive)
            {
                RestartCountdown(_isActiveOnLoad);
                myGameManager.myTwitchUI.twitchTextContainer.SetActive(true);
            }
            else
            {
                myGameManager.myTwitchUI.twitchTextContainer.SetActive(false);
                // Deactivating this GameObject also stops Update, so an inactive chat does no
                // per-frame work.
                gameObject.SetActive(false);
            }
        }

        myGameManager.myTwitchUI.errorIcon.gameObject.SetActive(false);

        hasSetup = true;

        // With alwaysAllowVote, every Process call opens a fresh round; otherwise voting stays
        // closed until a toggle opens it.
        if (alwaysAllowVote)
        {
            RestartCountdown(true);
        }
        else
        {
            isAllowingVote = false;
        }
    }

    private void Update()
    {
        if (isActive)
        {
            myGameManager.myTwitchUI.countdownImg.fillAmount = countdown;
            myGameManager.myTwitchUI.countdownImg.gameObject.SetActive(isAllowingVote);

            if (isCountingDown)
            {
                // The timer only drains once at least one vote exists, so an empty round waits
                // with no time limit.
                if (allVoteData.Count > 0)
                {
                    countdown -= ((1 * Time.deltaTime) / countdownSpeed);

                    // allVoteData is sorted ascending by voter count, so the last element has the
                    // most voters; among ties it is whichever List.Sort left last. isCountingDown
                    // is cleared so the submission starts only once.
                    if (countdown <= 0)
                    {
                        if(allVoteData.Count > 0)
                            StartCoroutine(EnterKey(allVoteData[allVoteData.Count - 1].poolString));

                        isCountingDown = false;
                    }
                }
            }


            // The vote icon is full white and eased to 0.9 scale while voting is open, and grey at
            // 0.5 scale while closed. hasSlidOut tells TwitchUI whether to slide the panel out.
            if (isAllowingVote)
            {
                myGameManager.myTwitchUI.voteImage.color = new Color(1, 1, 1, 1);
                myGameManager.myTwitchUI.voteImage.transform.localScale = Vector3.Lerp(myGameManager.myTwitchUI.voteImage.transform.localScale, Vector3.one * 0.9f, Time.deltaTime * 15);
                myGameManager.myTwitchUI.hasSlidOut = true;
            }
            else
            {
                myGameManager.myTwitchUI.voteImage.color = new Color(0.5f, 0.5f, 0.5f, 1);
                myGameManager.myTwitchUI.voteImage.transform.localScale = Vector3.Lerp(myGameManager.myTwitchUI.voteImage.transform.localScale, Vector3.one * 0.5f, Time.deltaTime * 15);
                myGameManager.myTwitchUI.hasSlidOut = false;
            }

            // The Rewired "twitchShow" button toggles voting the same way a mouse click does.
            if (myGameManager.myTestBot.useRewired && myGameManager.rewiredControl.GetButtonDown("twitchShow"))
            {
                RestartCountdown(!isAllowingVote);
            }
        }
    }

    /// <summary>
    /// Toggles voting: if closed it opens a fresh round, otherwise it clears the options and
    /// closes, unless alwaysAllowVote forces it open again.
    /// </summary>
    public void MouseClick()
    {
        RestartCountdown(!isAllowingVote);
    }

    /// <summary>
    /// Closes voting and clears all options, but only when movement resets are enabled.
    /// </summary>
    public void MovementResetCountdown()
    {
        if (doesMovementReset)
        {
            RestartCountdown(false);
        }
    }

    /// <summary>
    /// Sends the winning string on, waits 0.25 seconds, then either starts a new round or stops
    /// taking votes.
    /// </summary>
    private IEnumerator EnterKey(string _finalText)
    {
        if (hasSetup)
        {
            myGameManager.myTextManager.UpdateSpeechPrediction(_finalText, true, true);

            yield return new WaitForSeconds(0.025f * 10);

            if (alwaysAllowVote)
            {
                RestartCountdown(true);
            }
            else
            {
                isAllowingVote = false;
            }
        }
    }
    /// <summary>
    /// Destroys every option row, empties allVoteData and resets countdown to 1. _isActivating
    /// decides whether votes are accepted and the timer runs, and alwaysAllowVote overrides it to
    /// true.
    /// </summary>
    public void RestartCountdown(bool _isActivating)
    {
        if (hasSetup)
        {
            // The row GameObjects are collected first so the list can be cleared before they are
            // destroyed.
            List<GameObject> allDestroy = new List<GameObject>();
            foreach (voteText vt in allVoteData)
            {
                allDestroy.Add(vt.myTT.gameObject);
            }
            allVoteData.Clear();
            foreach (GameObject go in allDestroy)
            {
                Destroy(go.gameObject);
            }

            //overide to always be true
            if (alwaysAllowVote)
            {
                _isActivating = true;
            }

            isAllowingVote = _isActivating;
            isCountingDown = _isActivating;

            isCountingDown = _isActivating;

            countdown = 1;
        }
    }
    /// <summary>
    /// Sorts the options ascending by voter count, stacks them, and shows only the highest-ranked
    /// ones with their vote counts.
    /// </summary>
    private void ReOrderList()
    {
        //sort all data to order off current score!
        allVoteData.Sort(SortByScore);

        int temp = 0;
        foreach (voteText vt in allVoteData)
        {
            vt.currentPosition = temp;
            // Rows stack upward from below the container. With 3 options, textOffsetter 50 and
            // yOffset 0, indices 0, 1 and 2 sit at -150, -100 and -50, so the leader is nearest
            // the container.
            vt.myTT.transform.position = (myGameManager.myTwitchUI.twitchTextContainer.transform.position + new Vector3(0, (temp * textOffsetter) + yOffset - (allVoteData.Count * textOffsetter), 0));
            temp++;
        }


        // totalResults counts every recorded vote across all options; total counts the options.
        int totalResults = 0;
        int total = 0;
        foreach (voteText vt in allVoteData)
        {
            totalResults += vt.userList.Count;
            total++;
        }

        int counter = 0;
        foreach (voteText vt in allVoteData)
        { 
            // Only indices above total minus maxVotesVisible are shown. With 5 options and
            // maxVotesVisible 3, that is indices 3 and 4, the two largest.
            if (counter > total - maxVotesVisible)
            {
                vt.myTT.forwardImg.fillAmount = vt.userList.Count / totalResults * 100 / 100f;
                vt.myTT.myVotes = vt.userList.Count;
                vt.myTT.totalVotes = totalResults;
                vt.myTT.currPercent = ((vt.myTT.myVotes / totalResults) * 100);
                vt.myTT.gameObject.SetActive(true);
            }
            else
            {
                vt.myTT.gameObject.SetActive(false);
            }

            counter++;
        }
    }
    /// <summary>
    /// Ascending comparison of voter counts, used by List.Sort.
    /// </summary>
    private static int SortByScore(voteText v1, voteText v2)
    {
        return v1.userList.Count.CompareTo(v2.userList.Count);
    }
    public void AddListener()
    {
        // Wires incoming IRC chat messages to NewMessage.
        myIRC.newChatMessageEvent.AddListener(NewMessage);

        print("WARNING: ADDING TWITCH EVENT LISTENER!");
    }
    public void NewMessage(Chatter chatter)
    {
        // Messages are ignored unless voting is open.
        if (isAllowingVote)
        {
            string parseString = chatter.message.ToLower();

            bool alreadyHasEntry = false;
            bool hasBannedWord = false;

            string parsedString = "";
            int count = 0;

            // Keeps only characters that ReturnAtoAZ contains, up to 16 of them. For example, if
            // only letters are accepted, "Go Left!" becomes "goleft".
            foreach (char c in parseString)
            {
                string val = c.ToString().ToLower();

                if (myGameManager.myTextManager.ReturnAtoAZ().Contains(val) && count < 16)
                {
                    parsedString = parsedString + c.ToString();
                    count++;
                }
            }

            parseString = parsedString;

            // A message with no accepted characters casts no vote.
            if (parseString.Length == 0)
                return;

            //check existing entries for this vote
            foreach (voteText vt in allVoteData)
            {
                if (vt.poolString.ToLower() == parseString)
                {
                    if ((!vt.userList.Contains(chatter.tags.displayName.ToLower())) && !allowSameVoting)
                    {
                        vt.userList.Add(chatter.tags.displayName.ToLower());
                        alreadyHasEntry = true;
                    }
                    else if(allowSameVoting)
                    {
                        vt.userList.Add(chatter.tags.displayName.ToLower());

                        alreadyHasEntry = true;
                    }
                    else
                    {
                        alreadyHasEntry = true;
                    }

                    break;
                }
            }

            //check for bad words
            if (myGameManager.mySaveManager.allBannedWords.Contains(parseString))
            {
                hasBannedWord = true;
            }


            // A new option starts with the sender as its only voter, is parented to optionMount,
            // and shows its string in upper case.
            if (!alreadyHasEntry && !hasBannedWord)
            {
                voteText newText = new voteText();

                GameObject temp = Instantiate(twitchTextPrefab.gameObject);
                TwitchText temp2 = temp.GetComponent<TwitchText>();

                temp2.myText = parseString;
                temp2.myTextObj.text = temp2.myText.ToUpper();

                newText.myTT = temp2;
                temp2.transform.parent = myGameManager.myTwitchUI.optionMount.transform;

                newText.poolString = parseString;
                newText.userList.Add(chatter.tags.displayName.ToLower());


                temp.gameObject.SetActive(true);

                allVoteData.Add(newText);
            }

            // Reordering runs after every message that passes the filter, even a repeat vote that
            // changed nothing.
            ReOrderList();
            //SORT!
        }
    }

    //MASTER LIST CONTAINING EVERYTHING
    [Serializable]
    public class voteText
    {
        /// <summary>
        /// poolString is the filtered lower-case vote text, userList holds the lower-cased display
        /// names that voted for it, myTT is its on-screen row, and currentPosition is its index in
        /// the ascending sort.
        /// </summary>
        public string poolString;
        public int currentPosition;

        public TwitchText myTT;

        public List<string> userList = new List<string>();
    }
    /// <summary>
    /// Options of the current round, sorted ascending by voter count each time ReOrderList runs.
    /// </summary>
    public List<voteText> allVoteData = new List<voteText>();
}
