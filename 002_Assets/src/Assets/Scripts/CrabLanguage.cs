/*
 * Turns myWord into per-letter lists of binary digits using the mini game manager's lookup table,
 * then plays them as sounds one digit at a time, looping over the word until hasSolved is set.
 * Update is the sequencer: it finds the current letter and digit by index, starts PlayBinaryState
 * and advances the indices, while the coroutine keeps isPlaying true until its waits end and the
 * audio source falls silent. Process must fill allBinary before anything plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrabLanguage : MonoBehaviour
{
    [Header("References")]
    public Enemy myEnemy;
    public AudioSource myAudioSource;
    public List<CrabBinary> allBinary = new List<CrabBinary>();
    [Header("Strings")]
    public string myWordPool;
    public string myWord;
    /// <summary>
    /// Index into allBinary of the letter being played; wraps to 0 after the last letter.
    /// </summary>
    private int currentLetterState;
    /// <summary>
    /// Index into the current letter's digits; reset to 0 inside the coroutine once a letter's last
    /// digit and return clip are done.
    /// </summary>
    private int currentBinaryState;
    [Header("Values")]
    public float timerDelay;
    private bool isPlaying;
    /// <summary>
    /// Set at the end of each coroutine so Update waits for the audio source to stop before
    /// clearing isPlaying.
    /// </summary>
    private bool isDetectingEnd;
    public bool hasSolved;

    [Serializable]
    public class CrabBinary
    {
        public string baseCharacter;
        public List<string> binaryList = new List<string>();
    }

    /// <summary>
    /// Appends to allBinary without clearing it; letters with no case-insensitive match in the
    /// lookup add nothing, so playback skips them.
    /// </summary>
    public void Process()
    {
        // Convert the word into binary
        string _currWord = myWord;

        for (int z = 0; z < _currWord.Length; z++)
        {
            char wordLetter = _currWord[z];

            //Set Binary
            CrabBinary _myBinary = new CrabBinary();
            _myBinary.baseCharacter = wordLetter.ToString();


            //Search Binary Lookup
            foreach (MiniGameManager.BinaryLookup _myLookup in myEnemy.myGameManager.myMiniGameManager.allBinaryLookup)
            {
                if (wordLetter.ToString().ToLower() == _myLookup.binaryCharacter.ToLower())
                {
                    //Add Binary
                    string _currBinary = _myLookup.binaryString;
                    for (int i = 0; i < _currBinary.Length; i++)
                    {
                        char binaryChar = _currBinary[i];
                        _myBinary.binaryList.Add(binaryChar.ToString());
                    }

                    //Add
                    allBinary.Add(_myBinary);
                }
            }
        }

    }

    IEnumerator PlayBinaryState(string _currBinary, float _delay, bool _isEnd)
    {
        isPlaying = true;

        // A digit of 0 uses the crabA pool with panStereo 1 (full right), 1 uses crabB with
        // panStereo 0 (centre); any other string plays nothing but still runs the waits.
        if (_currBinary == "0")
        {
            //Get Clip
            AudioClip _thisClip = myEnemy.myGameManager.myAudioManager.ReturnPoolAudio(myEnemy.myGameManager.myMiniGameManager.crabAPool);

            //Play Clip
            if (_thisClip)
            {
                myAudioSource.PlayOneShot(_thisClip);
                myAudioSource.panStereo = 1f;
            }
        }

        if (_currBinary == "1")
        {
            //Get Clip
            AudioClip _thisClip = myEnemy.myGameManager.myAudioManager.ReturnPoolAudio(myEnemy.myGameManager.myMiniGameManager.crabBPool);

            //Play Clip
            if (_thisClip)
            {
                myAudioSource.PlayOneShot(_thisClip);
                myAudioSource.panStereo = 0f;
            }
        }

        // For a letter's last digit, extra waits of 0.2 s and 1 s frame the return clip, and the
        // digit index resets only after them, while isPlaying still blocks Update.
        yield return new WaitForSeconds(timerDelay);

        // Play Return Clip
        if (_isEnd)
        {
            yield return new WaitForSeconds(0.2f);

            AudioClip _thisClip = myEnemy.myGameManager.myAudioManager.ReturnPoolAudio(myEnemy.myGameManager.myMiniGameManager.crabReturnPool);
            if (_thisClip)
            {
                myAudioSource.PlayOneShot(_thisClip);
            }

            yield return new WaitForSeconds(1f);

            currentBinaryState = 0;
            myAudioSource.panStereo = 0.5f;
        }

        yield return new WaitForSeconds(_delay);

        // _delay is 0 between digits, 1 s between letters and 5 s after the whole word.
        isDetectingEnd = true;

        yield break;
    }

    void Update()
    {
        if (myAudioSource.isPlaying == false && isDetectingEnd == true && hasSolved == false)
        {
            isPlaying = false;
            isDetectingEnd = false;
        }

        // Nothing plays while allBinary is empty or hasSolved is true.
        if (isPlaying == false && hasSolved == false)
        {
            int currLetter = 0;

            foreach (CrabBinary _myBinary in allBinary)
            {
                if (currLetter == currentLetterState)
                {
                    // Iterate State
                    int currBinary = 0;

                    foreach(string _myState in _myBinary.binaryList)
                    {
                        if (currBinary == currentBinaryState)
                        {
                            //Play States Progressively
                            if (currentBinaryState < _myBinary.binaryList.Count - 1)
                            {
                                // Example with digits 101: indices 0 and 1 play here and advance;
                                // index 2 is last, so it plays as an end with the letter index
                                // moved on.
                                StartCoroutine(PlayBinaryState(_myState, 0f, false));
                                currentBinaryState++;
                            }
                            else
                            {
                                //New Letter
                                if (currentLetterState < allBinary.Count - 1)
                                {
                                    StartCoroutine(PlayBinaryState(_myState, 1f, true));
                                    currentLetterState++;
                                }
                                else//All Letters Done, Reset
                                {
                                    // After the final letter the letter index wraps to 0, so the
                                    // word repeats after a 5 s pause.
                                    StartCoroutine(PlayBinaryState(_myState, 5f, true));
                                    currentLetterState = 0;
                                }
                            }

                            break;
                        }

                        //Iterate Next
                        currBinary++;
                    }

                    break; //Stop Lookup
                }

                //Iterate Next
                currLetter++;
            }
        }
    }
}
