/*
 * Places one sound in the world and can swap its clip by distance to the party. Process must run
 * once first. It adds an AudioSource, moves the object under the audio manager's container, copies
 * the inspector settings onto the source, adds an optional low-pass filter and debug marker, then
 * sets hasProcessed so later calls do nothing. Without dynamic audio the given clip starts at
 * once. With it, Update waits until the source is silent and asks SetupDynamicAudioRange to choose
 * the next clip.
 */
using System.Collections.Generic;
using UnityEngine.Audio;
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

public class WorldAudio : MonoBehaviour
{
    [Header("Main")]
    public string currentAudio;
    public string optionalTag;
    public string scriptDetectionName;
    public MapPiece myMapPiece;
    [HideInInspector]
    public AudioSource myAudioSource;
    public bool hasProcessed;
    [HideInInspector]
    public bool isFadingOut;

    [Header("Manual Placement Settings")]
    [Range(.01f, 10f)]
    public float fadeInSpeed;
    [Range(.01f, 10f)]
    public float fadeOutSpeed;
    [HideInInspector]
    public bool isManual;
    public AudioMixerGroup targetMixerGroup;

    public AudioRolloffMode volume3dRolloff;
    public bool overrideUsingCurves;
    public AnimationCurve volumeSoundCurve;
    public AnimationCurve SpatialSoundCurve;
    public AnimationCurve SpreadSoundCurve;
    public AnimationCurve ReverbZoneMixSoundCurve;
    [Range(0,1)]
    public float audioVolume;
    [Range(0, 1)]
    public float audio2d3d;
    [Range(0, 999)]
    public float minDist;
    [Range(0, 999)]
    public float maxDist;
    public bool doesAudioLoop;
    public bool randomTimeStartOffset;


    [Header("LowPass Filter")]
    public bool useLowPassFilter;
    public float lowPassResonanceQ;
    [Range(10, 22000)]
    public float lowPassCutoffFrequency;
    public bool useLowPassCurve;
    public AnimationCurve lowPassCurve;

    [Header("Debugging")]
    public bool visualizeNode;
    public Color visualizationColor;
    [Range(.1f, 100f)]
    public float visualizationScale;
    public bool scaleToMinDistance;
    public bool scaleToMaxDistance;

    [Header("Dynamic Audio")]
    public bool doesUseDynamicAudio;

    public List<DyanmicAudioRange> allDynamicAudio = new List<DyanmicAudioRange>();

    public List<string> allEventSteps = new List<string>();

    [Header("Scripting")]
    public bool doesTriggerScript;
    public float scriptTriggerDist;

    [Header("Dynamic Checking")]
    public List<SaveManager.DynamicCheck> allDynamicChecks = new List<SaveManager.DynamicCheck>();

    void Update()
    {
        // Cooldowns are only counted down inside SetupDynamicAudioRange, which runs only while the
        // source is silent. Time spent playing a clip therefore does not shorten any cooldown.
        if (doesUseDynamicAudio == true)
        {
            if (hasProcessed == true)
            {
                if (myAudioSource.isPlaying == false)
                {
                    SetupDynamicAudioRange();
                }
            }
        }
    }

    void SetupDynamicAudioRange()
    {
        if (myMapPiece != null)
        {
            // Both range bounds are exclusive. With minPlayRange 2 and maxPlayRange 10, a party
            // exactly 10 units away matches nothing.
            float distToParty = Vector3.Distance(transform.position, myMapPiece.myGameManager.PartyControllerObj.transform.position);

            bool hasPlayedAny = false;
            foreach (DyanmicAudioRange rangeCheck in allDynamicAudio)
            {
                if (distToParty < rangeCheck.maxPlayRange && distToParty > rangeCheck.minPlayRange && rangeCheck.audioPool != "" && rangeCheck.cooldownTime <= 0)
                {
                    // hasPlayedAny limits each pass to one clip, so the first eligible entry in
                    // list order wins. Later entries are still visited so their cooldowns keep
                    // ticking. A repeating entry ignores hasPlayed and waits only on its cooldown,
                    // while a one-shot entry also needs hasPlayed false.
                    if ((rangeCheck.doesRepeat == true && hasPlayedAny == false) || (rangeCheck.doesRepeat == false && rangeCheck.hasPlayed == false && hasPlayedAny == false))
                    {
                        AudioClip foundClip = myMapPiece.myGameManager.myAudioManager.ReturnPoolOrGeneric(rangeCheck.audioPool.ToLower());
                        // If the pool yields no clip, the entry is left unmarked and the next
                        // eligible entry can still play in this pass.
                        if (foundClip)
                        {
                            if (rangeCheck.doesPlaySubtitles == true)
                            {
                                myMapPiece.myGameManager.mySubtitleManager.LoadSubtitle(foundClip.name, "", "");
                            }
                            myAudioSource.clip = foundClip;
                            myAudioSource.Play();
                            rangeCheck.hasPlayed = true;
                            if (rangeCheck.doesRepeat == true)
                            {
                                // A repeating entry that just played gets totalCooldownTime and
                                // then loses this frame's deltaTime below. With totalCooldownTime
                                // 5 it becomes playable again after about 5 s of silent frames.
                                rangeCheck.cooldownTime = rangeCheck.totalCooldownTime;
                            }
                            hasPlayedAny = true;
                        }
                    }
                }

                if (rangeCheck.doesRepeat == true)
                {
                    rangeCheck.cooldownTime -= 1 * Time.deltaTime;
                }
                if (rangeCheck.cooldownTime <= 0 && rangeCheck.doesRepeat == true)
                {
                    rangeCheck.hasPlayed = false;
                }
            }
        }
    }

    /// <summary>
    /// One distance band with the pool a clip is drawn from. cooldownTime is runtime state counted
    /// down by SetupDynamicAudioRange and is hidden from the inspector.
    /// </summary>
    [System.Serializable]
    public class DyanmicAudioRange
    {
        public string audioPool;
        public float minPlayRange;
        public float maxPlayRange;
        public bool doesPlaySubtitles;
        public bool doesRepeat;
        public float totalCooldownTime;
        public bool hasPlayed;
        [HideInInspector]
        public float cooldownTime;
        [HideInInspector]
        public List<string> allPoolAudio = new List<string>();
    }

    public void Process(AudioClip _optionalAudioClip)
    {
        // The hasProcessed guard turns repeat calls into no-ops. Without a map piece nothing is
        // set up and hasProcessed stays false, so a later call can still succeed.
        if (hasProcessed == false)
        {
            if (myMapPiece)
            {
                myAudioSource = gameObject.AddComponent<AudioSource>();
                transform.parent = myMapPiece.myGameManager.myAudioManager.worldAudioContainer.transform;
                gameObject.name = "WA_" + currentAudio + "_" + optionalTag;
               

                // Values below 1 are raised to 1 even though the inspector allows values down to
                // 0.01, so 0.5 becomes 1.
                if (fadeInSpeed < 1)
                {
                    fadeInSpeed = 1;
                }
                if (fadeOutSpeed < 1)
                {
                    fadeOutSpeed = 1;
                }

                myAudioSource.outputAudioMixerGroup = targetMixerGroup;
                myAudioSource.Stop();

                // The source was just added and has no clip, so without _optionalAudioClip a
                // non-dynamic node stays silent. Volume is set to zero below and is not raised in
                // this class.
                if (_optionalAudioClip != null)
                {
                    myAudioSource.clip = _optionalAudioClip;
                }
                myAudioSource.spatialBlend = audio2d3d;
                myAudioSource.volume = 0;
                myAudioSource.loop = doesAudioLoop;
                myAudioSource.rolloffMode = volume3dRolloff;
                myAudioSource.minDistance = minDist;
                myAudioSource.maxDistance = maxDist;

                if (overrideUsingCurves == true)
                {
                    // Unity only applies the CustomRolloff curve when rolloffMode is Custom. The
                    // other three curves replace the fixed spatial blend and spread with values
                    // that change over distance.
                    myAudioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, volumeSoundCurve);
                    myAudioSource.SetCustomCurve(AudioSourceCurveType.ReverbZoneMix, ReverbZoneMixSoundCurve);
                    myAudioSource.SetCustomCurve(AudioSourceCurveType.SpatialBlend, SpatialSoundCurve);
                    myAudioSource.SetCustomCurve(AudioSourceCurveType.Spread, SpreadSoundCurve);
                }

                if (doesUseDynamicAudio == false)
                {
                    if (myAudioSource.clip != null)
                    {
                        if (randomTimeStartOffset == true)
                        {
                            // Random.Range on floats includes both ends, so a 12 s clip starts
                            // anywhere from 0 to 12 s into the track.
                            float startInc = UnityEngine.Random.Range(0, myAudioSource.clip.length);
                            myAudioSource.time = startInc;
                        }
                        myAudioSource.Play();
                    }
                }
                else
                {
                    // Looping is turned off so the clip ends and isPlaying goes false, which is
                    // what lets Update pick the next dynamic clip.
                    myAudioSource.loop = false;
                }

                //low pass filter
                if (myAudioSource != null && useLowPassFilter == true)
                {
                    AudioLowPassFilter lowPassFilter = this.gameObject.AddComponent<AudioLowPassFilter>();
                    lowPassFilter.cutoffFrequency = lowPassCutoffFrequency;
                    lowPassFilter.lowpassResonanceQ = lowPassResonanceQ;
                    if (useLowPassCurve == true)
                    {
                        lowPassFilter.customCutoffCurve = lowPassCurve;
                    }
                }

                if (visualizeNode == true && myMapPiece.myGameManager.myTestBot.hideAudioVisualization == false)
                {
                    float visScale = visualizationScale;
                    float validScaler = 2;
                    // Both flags may be set. The max check runs last and wins, so minDist 5 and
                    // maxDist 20 give a marker scale of 40.
                    if (scaleToMinDistance == true)
                    {
                        visScale = minDist * validScaler;
                    }
                    if (scaleToMaxDistance == true)
                    {
                        visScale = maxDist * validScaler;
                    }
                    myMapPiece.myGameManager.myAudioManager.GenerateVisualWorldAudioNode(transform, visualizationColor, visScale);
                }

                hasProcessed = true;
            }
        }
    }

    public void StopAudio()
    {
        // Does nothing before Process has created the source.
        if (myAudioSource != null)
        {
            myAudioSource.Stop();
        }
    }

    public void Unload()
    {
        // Destroying the whole object also removes the added AudioSource and any low-pass filter.
        Destroy(gameObject);
    }
}
