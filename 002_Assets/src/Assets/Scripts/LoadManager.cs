/*
 * Drives a loading screen. Start picks a language code from a '[LANGUAGE]/code' line in
 * Language_UNI.txt under the persistent data path when that file exists; otherwise Spanish system
 * language gives SPA and anything else ENG. It selects the matching tooltip set, then runs two
 * coroutines side by side. One cycles randomly chosen unplayed hints with a fade. The other loads
 * sceneToLoad through Addressables without activating it, shows a percentage, and activates it
 * once loading is done and filesSaved is true. Update eases the hint's alpha toward textFader
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Diagnostics;
using UnityEngine.UI;

public class LoadManager : MonoBehaviour
{
    private static readonly AGLog<LoadManager> Log = new AGLog<LoadManager>();

    public string sceneToLoad;
    public TextMeshProUGUI percentLoaded;
    public AudioManager myAudioManager;
    public VoiceProfile introVoiceProfile;

    bool hasPlayedStartAudio;
    bool canPlayMiddleAudio;
    bool canPlayEndAudio;

    [System.Serializable]
    public class LoadingTooltipParent
    {
        public string allText;
        public string language;
        public bool hasPlayed;
        public List<string> highlightableText;
    }

    /// <summary>
    /// One hint: each '/' in allText is replaced by the next entry of highlightableText, and
    /// hasPlayed stops it being picked again this run.
    /// </summary>
    [System.Serializable]
    public class LoadingTooltips
    {
        public string allText;
        public bool hasPlayed;
        public List<string> highlightableText;

    }

    /// <summary>
    /// Hints for one language code, matched case-insensitively against targLanguage in Start.
    /// </summary>
    [System.Serializable]
    public class LanguageTooltips
    {
        public string language;
        public List<LoadingTooltips> allTooltips;
    }

    public List<LanguageTooltips> allLanguageTooltips = new List<LanguageTooltips>();

    public TextMeshProUGUI myTooltipText;

    /// <summary>
    /// changeTimer is the seconds each hint stays up, including a one-second fade; textFader is the
    /// target alpha and textFaderLerp the alpha shown.
    /// </summary>
    public float changeTimer;
    public float textFader;
    public float textFaderLerp;
    public List<TextAsset> filesToCheck = new List<TextAsset>();
    void Start()
    {

        string targFilePath = Application.persistentDataPath + "/Language_UNI.txt";
        // If the file exists but holds no [LANGUAGE] line, targLanguage keeps the value it already
        // had.
        if (File.Exists(targFilePath))
        {
            using (StreamReader sr = File.OpenText(targFilePath))
            {
                string st = "";
                while ((st = sr.ReadLine()) != null)
                {
                    if (st != "")
                    {

                        char[] delimiterChars = { '/' };
                        string text = System.Convert.ToString(st);
                        string[] words = text.ToString().Split(delimiterChars);
                        // A line '[LANGUAGE]/SPA' splits into '[LANGUAGE]' and 'SPA'; if several
                        // such lines exist, the last one wins.
                        if (words[0] == "[LANGUAGE]")
                        {
                            targLanguage = words[1];
                        }
                    }
                }
            }
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                targLanguage = "SPA";
            }
            else
            {
                targLanguage = "ENG";
            }
        }

        UnityEngine.Debug.Log("LOADING IN: " + targLanguage);

        textFader = 1;
        // Sets filesSaved, which load() waits on before activating the scene.
        InitializeSaveFiles();

        foreach (LanguageTooltips targLang in allLanguageTooltips)
        {
            if (targLang.language.ToLower() == targLanguage.ToLower())
            {
                targeLangTooltip = targLang;
                break;
            }
        }

        // The fallback reads index 0, so allLanguageTooltips must not be empty.
        if (targeLangTooltip == null)
        {
            //If no targeLanguageTooltips are found, use English as default
            targeLangTooltip = allLanguageTooltips[0];
        }

        // load() activates the new scene in Single mode, which unloads this scene and ends both
        // coroutines with it.
        StartCoroutine(StartTooltips(true));
        StartCoroutine(load());
    }


    public LanguageTooltips targeLangTooltip;

    public string preText;
    public string postText;
    void Update()
    {
        // Each frame closes about deltaTime * 5 of the remaining gap, roughly 8% per frame at 60
        // fps.
        textFaderLerp = Mathf.Lerp(textFaderLerp, textFader, Time.deltaTime * 5);

        myTooltipText.color = new Color(1, 1, 1, textFaderLerp);
    }

    public string targLanguage;

    /// <summary>
    /// Shows one unplayed hint, holds it, fades it, then starts itself again; once every hint has
    /// played it leaves the last text in place and stops.
    /// </summary>
    IEnumerator StartTooltips(bool firstCall)
    {
        textFader = 1;
        List<LoadingTooltips> notPlayedYet = new List<LoadingTooltips>();
        foreach (LoadingTooltips targTip in targeLangTooltip.allTooltips)
        {
            if (targTip.hasPlayed != true)
            {
                notPlayedYet.Add(targTip);
            }
        }

        // fullText begins with postText, and each '/' then becomes preText + highlight + postText.
        string fullText = postText;
        if (notPlayedYet.Count > 0)
        {
            LoadingTooltips targTip = notPlayedYet[UnityEngine.Random.Range(0, notPlayedYet.Count)];
            targTip.hasPlayed = true;


            // lastStringPos counts markers used so far. With "Press / to /" and highlights E and
            // jump, both markers are filled in order; '/' marks beyond the list length are
            // dropped.
            int lastStringPos = 0;
            foreach (char letter in targTip.allText)
            {
                if (letter.ToString() == "/")
                {
                    int stageText = 0;
                    foreach (string highlighted in targTip.highlightableText)
                    {
                        if (stageText == lastStringPos)
                        {
                            fullText += preText + highlighted + postText;
                            lastStringPos += 1;
                            break;
                        }
                        stageText += 1;
                    }
                }
                else
                {
                    fullText += letter.ToString();
                }
            }
            myTooltipText.text = fullText;
            // With changeTimer 5, the hint shows at full alpha for 4 s, then fades out over the
            // last second.
            yield return new WaitForSeconds(changeTimer - 1);

            textFader = 0;

            yield return new WaitForSeconds(1);

            textFader = 1;
            
            // A new coroutine is started instead of looping, and this one then ends.
            StartCoroutine(StartTooltips(false));
        }
    }

    IEnumerator load()
    {
        yield return new WaitForSeconds(1);
        yield return null;

        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        // Start loading the scene
        AsyncOperationHandle<SceneInstance> asyncOperation = Addressables.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single, false, 100);

        // Wait until the asynchronous scene loading and coroutine callbacks are complete
        while (!asyncOperation.IsDone || filesSaved == false)
        {
            // PercentComplete returns a range of 0-1, lets say we only care about 0-90% here, we'll keep 90-100 for activation process
            float progressValue = asyncOperation.PercentComplete * 90.0f;

            // Something like this
            percentLoaded.text = Mathf.Round(progressValue).ToString() + "%";

            // Polled once per frame; PercentComplete 0.5 shows as 45%, and this phase never shows
            // more than 90%.
            yield return null;
        }

        // Now loading of the scene is complete, we want to actually take the scene instance and activate it
        AsyncOperation activation = asyncOperation.Result.ActivateAsync();

        // The label maps the load handle's PercentComplete onto 90–100, so a value of 1.0 reads
        // 100%.
        while (!activation.isDone)
        {
            // Again with this, our 90% are done now, so active progress is 90~100%
            float activeProgress = 90.0f + (asyncOperation.PercentComplete) * (100.0f - 90.0f);
            // And then something like this
            percentLoaded.text = Mathf.Round(activeProgress).ToString() + "%";

            yield return null;
        }
    }

    /// <summary>
    /// The scene is not activated until this is true.
    /// </summary>
    bool filesSaved;
    void InitializeSaveFiles()
    {
        // Set at once, so load() waits only on the scene load itself.
        filesSaved = true;


    }
}
