/*
 * Builds a localisation report: it checks each language's audio clips and language text file
 * against the English base, checks spell and warp names for duplicates, and writes the results to
 * MISSING_VO_LOG.txt under the persistent data path. OutputLog is the entry point. It empties the
 * log and the lists, calls LoadAudio to rebuild allNativeAudio, runs the checks and then opens the
 * file. Audio groups and language files are matched to myTestBot.allLanguages by index, so index 0
 * of each must be the base language.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CompileLanguages : MonoBehaviour {

    [System.Serializable]
    public class AudioList
    {
        public List<AudioClip> allAudio = new List<AudioClip>();
    }
    private List<string> exportAudio = new List<string>();
    /// <summary>
    /// Gets one "[AUDIO-MISSING!-lang]/clip" line for each base clip that a language lacks.
    /// </summary>
    private List<string> errorList = new List<string>();
    private List<string> warningList = new List<string>();
    private List<string> warningSentenceList = new List<string>();
    private List<string> warningNameList = new List<string>();

    public List<AudioList> allNativeAudio = new List<AudioList>();

    public GameManager myGameManager;

    /// <summary>
    /// Rebuilds allNativeAudio from scratch, with one AudioList per group in AudioManager order,
    /// generic folder clips first and then speech clips. Clearing first stops repeated reports from
    /// stacking duplicate lists.
    /// </summary>
    void LoadAudio()
    {
        allNativeAudio.Clear();
        foreach (AudioManager.AudioGroup myAudioGroup in myGameManager.myAudioManager.allAudioGroups)
        {
            AudioList myAudioList = new AudioList();
            foreach(AudioManager.AudioGroupContext myAudioGroupSub in myAudioGroup.allGenericAudioFolders)
            {
                foreach (AudioClip myClip in myAudioGroupSub.allClips)
                {
                    myAudioList.allAudio.Add(myClip);
                }
            }
            foreach (AudioManager.AudioGroupContext myAudioGroupSub in myAudioGroup.allSpeachAudioFolders)
            {
                foreach (AudioClip myClip in myAudioGroupSub.allClips)
                {
                    myAudioList.allAudio.Add(myClip);
                }
            }
            allNativeAudio.Add(myAudioList);
        }
    }  

    public void ClearFile()
    {
        string path = Application.persistentDataPath + "/MISSING_VO_LOG.txt";

        // Only an existing log is truncated. If the file is absent, nothing is created, and
        // OutputLog later prints an error instead of writing the report.
        if (File.Exists(path))
        {
            using (StreamWriter writer = File.CreateText(path))
            {
                writer.WriteLine("");
                writer.Close();
            }
        }
    }

        public void OutputLog()
    {

        ClearFile();

        exportAudio.Clear();
        errorList.Clear();
        warningList.Clear();
        warningSentenceList.Clear();
        warningNameList.Clear();

        LoadAudio();

        print("WARNING: outputting missing VO to MISSING_VO_LOG.ini");

        //COMPARE AUDIO TO ENG
        for (int x = 0; x < myGameManager.myTestBot.allLanguages.Count; x++)
        {

            // allNativeAudio[0] is the base list. For x == 0 each clip matches itself, so the base
            // language never reports missing audio.
            foreach (AudioClip myClip in allNativeAudio[0].allAudio)
            {
                bool isFound = false;

                foreach (AudioClip mySubClip in allNativeAudio[x].allAudio)
                {
                    // Names are compared lower-cased, so "Intro01" in the base matches "intro01"
                    // in another language.
                    if (myClip.name.ToLower() == mySubClip.name.ToLower())
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                { 
                    errorList.Add("[AUDIO-MISSING!-" + myGameManager.myTestBot.allLanguages[x] + "]/" + myClip.name);
                }
            }
        }


        List<string> allResources = new List<string>();
        List<string> words = new List<string>();
        List<string> errorWords = new List<string>();

        //COMPARE LANG FILES TO ENG
        for (int x =0;x< myGameManager.myTestBot.allLanguages.Count; x++)
        {
            // The language code is upper-cased in the file name, so a language "xx" reads
            // Language_XX.txt. If that file is absent, the language is skipped without a message.
            string filePath = "" + Application.persistentDataPath + "/Language_" + myGameManager.myTestBot.allLanguages[x].ToUpper() + ".txt";
            if (File.Exists(filePath))
            {
                List<string> langWords = new List<string>();

                using (StreamReader reader = File.OpenText(filePath))
                {
                    string line;
      
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line != "")
                        {
                            var words_ = line.ToString().Split('/'); ;
                            // Only the first two '/'-separated fields form the key, so
                            // "sentence/hello/Hello there" becomes "sentence/hello" and the
                            // translated text is ignored. Each non-empty line needs at least one
                            // '/'.
                            string val = words_[0] + "/" + words_[1];

                            // The base file (x == 0) must be read first, because its keys fill
                            // words for every later comparison. If it is missing, words stays
                            // empty and no mismatches are reported.
                            if (x == 0)
                                words.Add(val);
                            else
                                langWords.Add(val);
                        }
                    }
                    // Reports each base key that this language lacks; keys found only in the
                    // translation are not reported.
                    if (x != 0)
                        foreach (string baseVal in words)
                            if (!langWords.Contains(baseVal))
                                errorWords.Add("CANNOT FIND ENTRY FROM ENG BASE IN " + myGameManager.myTestBot.allLanguages[x].ToUpper() + " : " + baseVal);
                }
            }
        }

            

        string path = Application.persistentDataPath + "/MISSING_VO_LOG.txt";

        {

            // The report is written only if the log already exists, but the path is opened in
            // either case.
            if (File.Exists(path))
            {
                using (StreamWriter writer = File.CreateText(path))
                {
                    writer.WriteLine("CHECKING SKILLS AND WARPS FOR CURRENTLY SELECTED LANG!");
                    writer.WriteLine("");

                    //SPELL SKILLS
                    foreach (var myGroup in myGameManager.mySpellManager.allSpells)
                    {

                        // A repeated name is logged rather than added, so the first occurrence
                        // passes and each later one is reported.
                        if (allResources.Contains(myGroup.spellDetectionName.ToLower()))
                            writer.WriteLine("SKILL NAME ERROR MATCH:" + myGroup.spellDetectionName.ToLower() + "");
                        else
                            allResources.Add(myGroup.spellDetectionName.ToLower());
                    }

                    //LOCATION WARPS
                    foreach (var myGroup in myGameManager.myOverworld.allDiscs)
                    {
                        foreach (OverworldNode myOverworldNode in myGroup.allLocationNodes)
                        {

                            // Location names share allResources with the spell names, so a warp
                            // named like a spell is also reported as a WARP match.
                            if (allResources.Contains(myOverworldNode.myLocationName.ToLower()))
                                writer.WriteLine("WARP NAME ERROR MATCH:" + myOverworldNode.myLocationName.ToLower() + "");
                            else
                                allResources.Add(myOverworldNode.myLocationName.ToLower());
                        }
                    }

                    writer.WriteLine("");
                    writer.WriteLine("CHECKING LANGUAGE FILES MISMATCH WITH ENG BASE VERSION");
                    writer.WriteLine("");

                    foreach (var myGroup in errorWords)
                    {
                        writer.WriteLine(myGroup);
                    }

                    writer.WriteLine("CHECKING AUDIO");
                    writer.WriteLine("");


                    writer.WriteLine("ERROR: MISSING AUDIO FILES: " + errorList.Count);
                    writer.WriteLine("");
                    foreach (string myStr in errorList)
                    {
                        writer.WriteLine(myStr);
                    }
                    writer.WriteLine("");

                    writer.WriteLine("WARNING: MISSING TRANSLATIONS: " + warningList.Count);
                    writer.WriteLine("");
                    foreach (var myStr in warningList)
                    {
                        writer.WriteLine(myStr);
                    }
                    foreach (var myStr in warningSentenceList)
                    {
                        writer.WriteLine(myStr);
                    }
                    foreach (var myStr in warningNameList)
                    {
                        writer.WriteLine(myStr);
                    }

                    writer.Close();
                }
            }
            else
            {
                print("ERROR: CANNOT FIND " + path);
            }

            Application.OpenURL(path); 
        }       

    }
}
