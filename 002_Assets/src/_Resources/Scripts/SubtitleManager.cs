/*
 * Loads a per-language voice-over subtitle table from a slash-separated text file, shows a
 * matching line on screen when audio plays, and writes text files of subtitle and
 * translatable-string data. Process fills allSubtitles from the file. LoadSubtitle looks an entry
 * up by audio name and starts the SetSubtitles coroutine, which waits the entry's delay and then
 * sets the text and an unload timer. Update counts that timer down and fades the text and backing
 * in while isRunning is true, and out otherwise. ExportSubtitles rewrites the same file with every
 * known clip name, and ExportLanguageVO calls it before gathering game text from many other
 * managers into OUTPUT_ENG.txt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SubtitleManager : MonoBehaviour
{
    public GameManager myGameManager;
    /// <summary>
    /// Filled by Process. LoadSubtitle and ReturnSubtitle use the first entry whose audioName
    /// matches, ignoring case.
    /// </summary>
    public List<SubtitleText> allSubtitles = new List<SubtitleText>();
    /// <summary>
    /// Prefix of the subtitle file name. With language "en" the file read and written is
    /// &lt;persistentDataPath&gt;/VO_EN.txt.
    /// </summary>
    public string fileName = "VO";
    public TMPro.TextMeshProUGUI mySubtitleText;
    public UnityEngine.UI.Image mySubtitleBacking;

    /// <summary>
    /// Seconds of display per character of voText; see SetSubtitles.
    /// </summary>
    public float unloadTime;
    /// <summary>
    /// When false, LoadSubtitle does nothing and Update stops any running subtitle.
    /// </summary>
    public bool isActive;
    public bool isRunning;
    /// <summary>
    /// Remaining display seconds, counted down in Update while a subtitle is running.
    /// </summary>
    public float unloadTimer;
    public string currentText;
    /// <summary>
    /// Extra seconds added to the display time of the next subtitle only. SetSubtitles resets it to
    /// zero after using it.
    /// </summary>
    public float additionalTimer;

    [System.Serializable]
    public class SubtitleText
    {
        public string audioName;
        public string voText;
        public float voDelay;
    }

    /// <summary>
    /// Scratch list rebuilt by ExportSubtitles and searched by DoesSubtitleExist.
    /// </summary>
    public List<SubtitleText> allExportText = new List<SubtitleText>();

    /// <summary>
    /// Expects one entry per line as name/delay/text. For example, "intro_01/0.5/Hello there" gives
    /// audioName "intro_01", voDelay 0.5 and voText "Hello there". Lines that do not split into
    /// exactly three parts are skipped, including blank lines and lines whose text contains '/'.
    /// The delay is parsed through GameManager.FloatTryParse, with a tag built from the audio name.
    /// </summary>
    public void Process()
    {
        
        string textFilePath = Application.persistentDataPath + "/" + fileName + "_" + myGameManager.mySaveManager.language.ToUpper() + ".txt";
        
        if (File.Exists(textFilePath))
        {
            StreamReader reader = new StreamReader(textFilePath);
            string mySubFileData = reader.ReadToEnd();
            reader.Close();

            char[] delim = new[] { '/' };
            // Splits on '\n' alone, so each element is one line of the file.
            string[] splitSoundTypes = mySubFileData.Split("\n"[0]);

            // Cleared only after the file is found, so a missing file leaves the previous list in
            // place.
            allSubtitles.Clear();

            int arrayTracker = 0;
            foreach (string parseDatabase in splitSoundTypes)
            {
                string[] parsedSplits = parseDatabase.Split(delim);

                if (parsedSplits.Length == 3)
                {
                    SubtitleText newText = new SubtitleText();
                    newText.audioName = parsedSplits[0];
                    newText.voDelay = myGameManager.FloatTryParse(parsedSplits[1], "subtitle_vo_delay_" + parsedSplits[0]);
                    newText.voText = parsedSplits[2];

                    allSubtitles.Add(newText);
                }
                arrayTracker++;
            }
        }
        else
        {
            print("Subtitle database " + textFilePath + " not found!");
        }
    }

    /// <summary>
    /// Collects game text from scripts, enemies, items, menus, levels, mini-games and tooltips, and
    /// writes it tagged by kind to OUTPUT_ENG.txt, together with warnings about script steps. The
    /// VO subtitle file is rewritten first, through ExportSubtitles. Each list below is filled from
    /// one source and then written in the order of the writer loops at the end. The output file is
    /// only rewritten when it already exists, but its path is opened with Application.OpenURL
    /// either way.
    /// </summary>
    public void ExportLanguageVO()
    {
        print("WARNING: Outputting Missing Language VO & script text! " + Application.persistentDataPath + "/OUTPUT_ENG.txt and MISSING_VO_LOG.txt");
        List<string> parserList = new List<string>();
        List<string> rhymingList = new List<string>();
        List<string> miniJoyText = new List<string>();
        List<string> tooltipText = new List<string>();
        List<string> missingEnemyText = new List<string>();
        List<string> missingText = new List<string>();
        List<string> missingLanguageText = new List<string>();
        List<string> staticTextObject = new List<string>();
        List<string> scriptAudioPools = new List<string>();
        List<string> scriptFlagErrors = new List<string>();

        myGameManager.myCompLanguage.OutputLog();

        //ADDS ALL THE MISSING VO
        ExportSubtitles();

        //PARSER SEARCH!
        foreach (CryptmasterScript script in myGameManager.myCryptMaster.allCryptScripts)
        {
            foreach (var step in script.allEventSteps)
            {
                // Only question steps are searched. Their typeable strings are split on '/', and a
                // leading "*" field marks the second field as a parser word.
                if (step.isQuestion)
                {
                    foreach (var type in step.typeableStrings)
                    {
                        foreach (var text in type.typeableString)
                        {

                            char[] delim = new[] { '/' };
                            string[] parseLog = text.ToString().Split(delim);
                            //PARSE EXPORT
                            if (parseLog[0] == "*")
                            {
                                if (!parserList.Contains(parseLog[1]))
                                {
                                    parserList.Add(parseLog[1]);
                                }
                            }

                            //ERROR REPORT
                            if (parseLog[0] == "*")
                            {
                                missingText.Add(parseLog[1] + " - in script:" + script.name + " at state: " + step.stepName + " in typeable string warpstate name: " + type.warpStepName);
                            }
                            // A first field that is empty or a single space is reported as a blank
                            // entry, with the same location.
                            if (parseLog[0] == " " || parseLog[0] == "")
                            {
                                missingText.Add("BLANK WARNING! - in script:" + script.name + " at state: " + step.stepName + " in typeable string warpstate name: " + type.warpStepName);
                            }
                        }
                    }
                }
            }
        }


        //ENEMY NAMES
        foreach (Enemy enemy in myGameManager.allEnemies)
        {
            // Murder words are added even if already present; only specialText and optionalSubText
            // are de-duplicated.
            foreach (var word in enemy.allMurderWords)
            {
                missingEnemyText.Add(word);
            }
            if (!missingEnemyText.Contains(enemy.specialText))
            {
                missingEnemyText.Add(enemy.specialText);
            }
            if (!missingEnemyText.Contains(enemy.optionalSubText))
            {
                missingEnemyText.Add(enemy.optionalSubText);
            }
        }

        //WORLD TEXT OBJECTS ADD
        foreach (GameObject container in myGameManager.myCryptMaster.allContainers)
        {
            CollectionContainer collec = container.GetComponent<CollectionContainer>();
            if (collec)
            {
                foreach (var text in collec.allTranslatableText)
                {
                    // Each static text line starts with a bracketed tag naming its source and
                    // lookup kind, and is later written as-is apart from trimming.
                    staticTextObject.Add("[WORLDTEXTLOOKUP]/" + text.text);
                }
            }
        }

        //ITEM SENTENCE LOOKUPS
        foreach (GameObject item in myGameManager.myCryptMaster.allItemPrefabs)
        {
            Item tItem = item.GetComponent<Item>();
            if (tItem)
            {
                foreach (var text in tItem.allTextObjects)
                {
                    staticTextObject.Add("[ITEM_SENTENCELOOKUP]/" + text.text);
                }
                foreach (var text in tItem.allStaticTextObjects)
                {
                    staticTextObject.Add("[ITEM_SENTENCELOOKUP]/" + text.text);
                }
            }
        }
        //INVENTORY SCROLL COMBAT
        foreach (var scroll in myGameManager.myInventory.allInventoryScroll)
        {
            staticTextObject.Add("[INVENTORYHEADER_WORDLOOKUP]/" + scroll.inventoryDisplayName);
        }
        //MAINMENU
        foreach (MenuManager.MenuHeader head in myGameManager.myMenuManager.allMainMenuHeaders)
        {
            staticTextObject.Add("[MAINMENU_SENTENCELOOKUP]/" + head.myText.text);
        }
        //CREDITS
        foreach (MenuManager.CreditLogos logo in myGameManager.myMenuManager.allCreditLogos)
        {
            foreach (var text in logo.allTranslatableText)
            {
                staticTextObject.Add("[CREDITS_SENTENCELOOKUP]/" + text.text);
            }
        }
        staticTextObject.Add("[CREDITSSKIP_SENTENCELOOKUP]/" + myGameManager.myMenuManager.creditsSkipText.text);
        //ENEMIES
        foreach (GameObject enemy in myGameManager.myCryptMaster.allEnemyPrefabs)
        {
            Enemy tenemy = enemy.GetComponent<Enemy>();
            staticTextObject.Add("[NAMELOOKUP]" + tenemy.enemyName);
            // Enemy prefabs always add their name, and add their special text only when it is not
            // empty.
            if (tenemy.specialText != "")
            {
                staticTextObject.Add("[SENTENCELOOKUP]" + tenemy.specialText);
            }
        }
        //MODE BAKERS
        foreach (MenuBacker backer in myGameManager.myMenuManager.allModeBackers)
        {
            staticTextObject.Add("[WORDLOOKUP]" + backer.baseName);
        }
        //Exit Bakers
        foreach (MenuBacker eBacker in myGameManager.myMenuManager.allExitMenuBackers)
        {
            staticTextObject.Add("[WORDLOOKUP]" + eBacker.baseName);
        }

        //Level Text Lookups 

        foreach (LevelFile file in myGameManager.myCryptMaster.allLoadableLevels)
        {
            foreach (LevelNode node in file.allLevelNodes)
            {
                // The tile key is the level name plus the grid position. For example, level
                // "crypt1" at x 3, y 4 gives "crypt1-3-4".
                string stringName = file.levelName + "-" + node.xPos.ToString() + "-" + node.yPos.ToString();
                string text = "";
                string startPool = "";
                string enemyNameOut = "";
                string hiddenNameOut = "";

                if (node.textLine != "")
                {
                    text = node.textLine;
                }
                if (node.activeWord != "")
                {
                    startPool = node.activeWord;
                }
                if (node.enemyDisplayName != "")
                {
                    enemyNameOut = node.enemyDisplayName;
                }
                if (node.hiddenWord != "")
                {
                    hiddenNameOut = node.hiddenWord;
                }
                // A tile line is written only if at least one of its four fields has text. Empty
                // fields stay as empty slots, so a node with only textLine "A door" gives
                // "[TILE]/crypt1-3-4/A door////".
                if (text != "" || startPool != "" || enemyNameOut != "" || hiddenNameOut != "")
                {

                    staticTextObject.Add("[TILE]/" + stringName + "/" + text + "/" + startPool + "/" + enemyNameOut + "/" + hiddenNameOut + "/");                    
                }
            }
        }

        //RHYMING
        foreach (var rapper in myGameManager.myMiniGameManager.allRappers)
        {
            foreach (var list in rapper.allRapList)
            {
                rhymingList.Add(list.startRhymeWord);
                rhymingList.Add(list.middleRhymeWord);
                rhymingList.Add(list.endRhymeWord);

                foreach (var rword in list.allRhymingWords)
                {
                    foreach (var pair in rword.rhymeWords)
                    {
                        rhymingList.Add(pair.rhymeWord);
                    }
                }
            }
        }

        //TOOLTIP
        foreach (var tip in myGameManager.myToolTip.allToolTips)
        {
            foreach (var text in tip.allTranslateableText)
            {
                tooltipText.Add(text.text);
            }
            foreach (var text in tip.allFlipBookObjects)
            {
                tooltipText.Add(text.text);
            }
        }

        //MINIJOY
        foreach (var joy in myGameManager.myMenuManager.allProcessedMiniJoys)
        {
            if (joy.myText)
            {
                miniJoyText.Add(joy.myText.text);
            }
            if (joy.myKeyDesc)
            {
                miniJoyText.Add(joy.myKeyDesc.text);
            }
        }

        //CHECK FOR AUDIO POOL NAMES
        foreach (var file in myGameManager.myCryptMaster.allCryptScripts)
        {
            foreach (var step in file.allEventSteps)
            {
                // A step's override clip pool must match an entry in allAudioPools, ignoring case.
                // Unmatched names are listed with their script and step.
                if (step.overrideClipPool != "")
                {
                    bool exists = false;
                    foreach (var pool in myGameManager.mySaveManager.allAudioPools)
                    {
                        if (pool.audioName.ToLower() == step.overrideClipPool.ToLower())
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        scriptAudioPools.Add(step.overrideClipPool + " in: " + file.name + " at step: " + step.stepName);
                    }
                }
                // Flags on a step with a blank runStep are reported. Because && binds tighter than
                // ||, this reads as (flags and empty) or (flags and a single space).
                if (step.allFlagNames.Count > 0 && step.runStep == "" || step.allFlagNames.Count > 0 && step.runStep == " ")
                {
                    scriptFlagErrors.Add("flag check error in: " + file.name + " at step: " + step.stepName);
                }
                foreach (var flag in step.allFlagNames)
                {
                    if (flag == "" || flag == " ")
                    {
                        scriptFlagErrors.Add("flag check error in: " + file.name + " at step: " + step.stepName);
                    }
                    char[] delim = new[] { '/' };
                    string[] parseLog = flag.ToString().Split(delim);
                    // Each flag needs at least three '/'-separated fields, so "a/b" splits into
                    // two and is reported. An empty flag is reported by both checks.
                    if (parseLog.Length < 3)
                    {
                        scriptFlagErrors.Add("flag check error in: " + file.name + " at step: " + step.stepName + ": " + flag);
                    }
                }
            }
        }

        //SAVE THE FILE
        string filePath = Application.persistentDataPath + "/OUTPUT_ENG.txt";

        // File.CreateText truncates the existing file, so each run replaces the previous output
        // rather than appending to it.
        if (File.Exists(filePath))
        {
            using (StreamWriter writer = File.CreateText(filePath))
            {
                foreach (var l in parserList)
                {
                    if (l != "" && l != null)
                    {
                        // Parser words are written as word/word, with the same trimmed text on
                        // both sides of the separator.
                        writer.WriteLine("[WORDLOOKUP]/" + l.Trim() + "/" + l.Trim());
                    }
                }
                foreach (var l in rhymingList)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine("[RHYMINGLOOKUP]/" + l.Trim() + "/" + l.Trim());
                    }
                }
                foreach (var l in tooltipText)
                {
                    if (!tooltipText.Contains("[TOOLTIP WARNING]" + l.Trim()) && l != "" && l != null)
                    {
                        writer.WriteLine("[TOOLTIP WARNING]" + l.Trim());
                    }
                }
                foreach (var l in missingEnemyText)
                {
                    if (!missingEnemyText.Contains("[ENEMY WARNING]" + l.Trim()) && l != "" && l != null)
                    {
                        writer.WriteLine("[ENEMY WARNING]" + l.Trim());
                    }
                }
                foreach (var l in missingLanguageText)
                {
                    writer.WriteLine("[TEXT WARNING]" + l.Trim());
                }
                foreach (var l in staticTextObject)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine(l.Trim());
                    }
                }
                foreach (var l in miniJoyText)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine("[MINIJOY WARNING]" + l.Trim());
                    }
                }
                foreach (var l in missingText)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine("[* WARNING]" + l.Trim());
                    }
                }

                foreach (var l in scriptAudioPools)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine("[AUDIOPOOL WARNING]" + l.Trim());
                    }
                }
                foreach (var l in scriptFlagErrors)
                {
                    if (l != "" && l != null)
                    {
                        writer.WriteLine("[SCRIPT_ERROR]" + l.Trim());
                    }
                }
                writer.Close();
            }
        }

        // Opens the output path with the system's handler for that file.
        Application.OpenURL(filePath);
    }

    /// <summary>
    /// Case-insensitive linear search of allExportText by audio name. ExportSubtitles uses it to
    /// keep only the first entry for each name.
    /// </summary>
    private bool DoesSubtitleExist(string _checkName)
    {
        bool ret = false;
        foreach(var sub in allExportText)
        {
            if (sub.audioName.ToLower() == _checkName.ToLower())
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Rebuilds the subtitle file in place. Existing entries from allSubtitles keep their delay and
    /// text. Then every speech clip, and every clip in every audio pool, that has no entry yet is
    /// appended with delay 0 and empty text. Names taken from clips are lower-cased; names from
    /// allSubtitles keep their case but are matched ignoring case. Lines are written as
    /// name/delay/text, the format Process reads back, so a new clip "door_open" becomes
    /// "door_open/0/". Nothing is written if the file does not exist yet.
    /// </summary>
    public void ExportSubtitles()
    {
        print("WARNING: Outputting Subtitles!");
        string filePath = Application.persistentDataPath + "/" + fileName + "_" + myGameManager.mySaveManager.language.ToUpper() + ".txt";
        allExportText.Clear();
        
        if (File.Exists(filePath))
        {
            //REPLACE TEXT IN CURRENT FILE
            foreach(var sub in allSubtitles)
            {
                // Depends on allSubtitles having been loaded by Process. If it is empty, the
                // rewritten file holds only clip names with no text.
                if (!DoesSubtitleExist(sub.audioName))
                {
                    SubtitleText newText = new SubtitleText();
                    newText.audioName = sub.audioName;
                    newText.voDelay = sub.voDelay;
                    newText.voText = sub.voText;
                    allExportText.Add(newText);
                }
            }

            //ADD SPEACH TOOLS
            foreach(var clip in myGameManager.mySaveManager.allSpeachAudio)
            {
                if (!DoesSubtitleExist(clip.name.ToLower()))
                {
                    SubtitleText newText = new SubtitleText();
                    newText.audioName = clip.name.ToLower();
                    newText.voDelay = 0f;
                    newText.voText = "";
                    allExportText.Add(newText);
                }
            }
            //ADD AUDIO POOLS
            foreach (var pool in myGameManager.mySaveManager.allAudioPools)
            {
                foreach (var clip in pool.allAudio)
                {
                    if (!DoesSubtitleExist(clip.name.ToLower()))
                    {
                        SubtitleText newText = new SubtitleText();
                        newText.audioName = clip.name.ToLower();
                        newText.voDelay = 0f;
                        newText.voText = "";
                        allExportText.Add(newText);
                    }
                }
            }

            using (StreamWriter writer = File.CreateText(filePath))
            {
                foreach (var l in allExportText)
                {
                    if (l != null)
                    {
                        string outputString = l.audioName + "/" + l.voDelay.ToString() + "/" + l.voText;
                        // Trim removes trailing spaces, and any carriage return left at the end of
                        // voText when the file was read.
                        writer.WriteLine(outputString.Trim());
                    }
                }
                writer.Close();
            }
        }

        else
        {
            print("ERROR: CANNOT FIND " + filePath);
        }

        Application.OpenURL(filePath);
    }


    /// <summary>
    /// Shows the first subtitle whose audio name matches, ignoring case, with startText and endText
    /// placed around it. When subtitles are active but the name is empty or unknown, any subtitle
    /// currently showing is unloaded instead.
    /// </summary>
    public void LoadSubtitle(string _subtitleName, string endText, string startText)
    {
        if (isActive)
        {
            bool hasReplaced = false;
            _subtitleName = _subtitleName.ToLower();
            if (_subtitleName != "")
            {
                foreach (var sub in allSubtitles)
                {
                    if (sub.audioName.ToLower() == _subtitleName)
                    {
                        hasReplaced = true;
                        // Each call starts a new coroutine. If another call comes before the first
                        // one's delay has passed, both still run, and the one finishing last sets
                        // the text and timer.
                        StartCoroutine(SetSubtitles(sub, endText, startText));
                        break;
                    }
                }
            }
            if (!hasReplaced)
            {
                UnloadSubtitles();
            }
        }
    }

    /// <summary>
    /// Returns the voText of the first matching entry, or an empty string when none matches. Unlike
    /// LoadSubtitle, it ignores isActive.
    /// </summary>
    public string ReturnSubtitle(string _subtitleName)
    {
        string ret = "";
        _subtitleName = _subtitleName.ToLower();
        foreach (var sub in allSubtitles)
        {
            if (sub.audioName.ToLower() == _subtitleName)
            {
                ret = sub.voText;
                break;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Builds the shown string with single spaces between startText, the subtitle and endText. It
    /// then waits voDelay seconds, sets the upper-cased text and starts the timer.
    /// </summary>
    IEnumerator SetSubtitles(SubtitleText t, string endText, string startText)
    {
        string fullstring = t.voText;

        if (startText != "")
        {
            fullstring = startText.Trim() + " " + fullstring.Trim();
        }

        if (endText != "")
        {
            fullstring = fullstring.Trim() + " " + endText.Trim();
        }

        yield return new WaitForSeconds(t.voDelay);
        
        // The display time counts only the subtitle's own characters, not startText or endText.
        // With unloadTime 0.05, a 40-character voText and additionalTimer 1, unloadTimer is 0.05 ×
        // 40 + 1 = 3 seconds.
        unloadTimer = (unloadTime * t.voText.Length) + additionalTimer;
        mySubtitleText.text = fullstring.ToUpper();
        isRunning = true;
        additionalTimer = 0f;
    }

    /// <summary>
    /// The countdown only runs while both flags are set, so clearing isActive stops the subtitle on
    /// the next frame. Colors move a fraction of 3 × deltaTime toward their targets each frame, so
    /// they ease in and out instead of switching.
    /// </summary>
    private void Update()
    {
        if (isRunning && isActive)
        {
            unloadTimer -= 1f * Time.deltaTime;
            if (unloadTimer < 0f)
            {
                UnloadSubtitles();
            }
        }
        else
        {
            isRunning = false;
        }

        if (isRunning)
        {
            // Visible targets are white text at 0.7 alpha and a black backing at 0.5 alpha. The
            // hidden targets below only drop the alpha to zero.
            mySubtitleText.color = Color.Lerp(mySubtitleText.color, new Color(1, 1, 1, 0.7f), Time.deltaTime * 3f);
            mySubtitleBacking.color = Color.Lerp(mySubtitleBacking.color, new Color(0, 0, 0, 0.5f), Time.deltaTime * 3f);
        }
        else
        {
            mySubtitleText.color = Color.Lerp(mySubtitleText.color, new Color(1, 1, 1, 0f), Time.deltaTime * 3f);
            mySubtitleBacking.color = Color.Lerp(mySubtitleBacking.color, new Color(0, 0, 0, 0f), Time.deltaTime * 3f);
        }
    }

    /// <summary>
    /// Only stops the timer. The text stays assigned, and Update fades it out.
    /// </summary>
    public void UnloadSubtitles()
    {
        isRunning = false;
        unloadTimer = 0f;
    }
}
