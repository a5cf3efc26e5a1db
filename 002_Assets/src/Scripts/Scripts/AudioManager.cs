/*
 * Drives the game's sound: it picks clips by name from SaveManager pools and lists, starts them on
 * AudioSources, and pushes voice, reverb and volume values into an AudioMixer. The track setters
 * (SetMapAudio, SetBattleAudio, SetTalkingAudio, SetMainMenuAudio) only swap a clip onto a source
 * and change the selected index; Update then moves every source's volume a small step each frame
 * toward its target, so tracks fade rather than cut. Lookups fall back to SaveManager.noClipFound
 * or the CryptMaster blank clip. A coroutine sequences spoken dictionary lines, and a push-to-talk
 * microphone path runs while the chatbot minigame is active. myGameManager must be assigned before
 * Update runs with isLoadingAudioManager false, because Update dereferences it every frame.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Sources")]
    public List<AudioSource> allOrchestralMusic = new List<AudioSource>();
    /// <summary>
    /// Ambient music sources; only the one at currentMusic fades toward its target in Update, and
    /// all others fade down.
    /// </summary>
    public List<AudioSource> allMusic = new List<AudioSource>();
    /// <summary>
    /// Voice sources that PlayVOClip chooses from; Update sets element 0's volume from the saved
    /// speech setting each frame.
    /// </summary>
    public List<AudioSource> allVOLayers = new List<AudioSource>();
    /// <summary>
    /// Effect sources; UpdateVolume sets each one to coreVolume, and PlayClip always plays through
    /// element 0.
    /// </summary>
    public List<AudioSource> effectsLayers = new List<AudioSource>();
    public List<AudioSource> musicLayers = new List<AudioSource>();

    [Header("Music Clips")]
    public List<AudioClip> allMenuOrchestral = new List<AudioClip>();

    public List<AudioClip> allBattleOrchestral = new List<AudioClip>();
    public List<AudioClip> allWorldOrchestral = new List<AudioClip>();
    public List<AudioClip> allTalkingOrchestral = new List<AudioClip>();
    public List<string> allStandardBattle = new List<string>();
    public List<string> allCardGameBattle = new List<string>();

    [Header("Variables")]
    [HideInInspector]
    public GameManager myGameManager;

    /// <summary>
    /// Fixed volume step applied per frame, not per second, so fade length depends on frame rate:
    /// at 0.005 an ambient track needs 200 frames to go from 0 to 1.
    /// </summary>
    public float musicLerpSpeed = 0.005f;

    [HideInInspector]
    public bool isLoadingAudioManager = false;

    public AudioSource myTestVOSource;

    public AudioSource mainMenuSource;

    public AudioSource musicLayerMenu;

    public AudioSource mainMenuSpeech;

    public AudioMixer audioMixer;
    public AudioSource talkingSource;
    public AudioSource talkingSourceActual;
    public AudioSource laughSource;

    /// <summary>
    /// Index into allOrchestralMusic whose volume Update raises; -1 selects no slot, so every slot
    /// except the overlay fades down.
    /// </summary>
    public int currentOrchestralMusic;
    public int currentBattleMusic;
    public int currentMovingMusic;
    public int startMusic;
    /// <summary>
    /// Index into allMusic that Update fades in; Process resets it to startMusic.
    /// </summary>
    public int currentMusic;

    public int menuMusic = 0;

    [Header("World Audio")]
    public List<WorldAudio> allWorldAudio = new List<WorldAudio>();
    /// <summary>
    /// Exposed mixer parameter names that WorldAudioVolume writes the same lerped level to every
    /// frame.
    /// </summary>
    public List<string> allWorldAudioMixerNames = new List<string>();

    [Header("Music Properties")]
    public List<MusicProperties> allMusicProperties = new List<MusicProperties>();

    [Header("Audio Groups")]
    public List<AudioGroup> allAudioGroups = new List<AudioGroup>();

    [Header("Dictionary Audio")]
    public List<string> allDictionaryTypes = new List<string>();

    public List<DictionaryAudio> allCMDictionary = new List<DictionaryAudio>();
    public List<string> allGuessGroups = new List<string>();

    [Header("Footstep Audio")]
    public List<FootstepController> allFootstepControllers = new List<FootstepController>();

    /// <summary>
    /// coreVolume, myVolume and the ambient and orchestral factors multiply together to form the
    /// volume Update fades music toward; if any factor is 0, that music fades to silence.
    /// </summary>
    public float coreVolume = 0.0f;
    public float myVolume = 0.0f;
    public float myOrchestralVolume = 0.0f;
    public float myOrchestralBaseVolume = 0.0f;
    public float myAmbientVolume = 0.0f;
    public float speechVolume = 0.0f;
    /// <summary>
    /// Multiplier for the world-audio mixer level; WorldAudioVolume lerps toward this value times
    /// the ambient dB figure.
    /// </summary>
    public float worldAudioActualLevel = 0.0f;

    private float worldAudioActualLevelLerp = 0.0f;

    /// <summary>
    /// When set, Update waits until mainMenuSpeech stops playing and then switches menu music on
    /// and clears this flag.
    /// </summary>
    public bool isCheckingForMenuMusic = false;

    /// <summary>
    /// Extra factor applied only to the overlay slot 4 target volume.
    /// </summary>
    public float overlayTrackVolume = 0.0f;

    /// <summary>
    /// Linear master level from 0 to 1; Update maps it to decibels as -80 + value * 80, so 1 gives
    /// 0 dB and 0 gives -80 dB.
    /// </summary>
    public float mainChannelVol = 1.0f;
    public float mainChannelVolLerp = 1.0f;
    /// <summary>
    /// Set by Update to 0.9 while dictation is active and to 1 otherwise, lowering master by 8 dB
    /// during dictation.
    /// </summary>
    public float mainChannelVolMuter = 1.0f;

    public float maxEnemyAudioDistance;

    [System.Serializable]
    public class MusicProperties
    {
        /// <summary>
        /// Compared case-insensitively with the clip name.
        /// </summary>
        public string musicClip;
        public float musicVolume;
        public string overlayTrack;
    }

    [System.Serializable]
    public class AudioGroup
    {
        public string language;
        public List<AudioGroupContext> allGenericAudioFolders = new List<AudioGroupContext>();
        public List<AudioGroupContext> allSpeachAudioFolders = new List<AudioGroupContext>();
        public List<AudioGroupContext> allPlayerSpeachAudioFolders = new List<AudioGroupContext>();
        public List<AudioGroupContext> allPlayerDictionaryAudioFolders = new List<AudioGroupContext>();
    }

    [System.Serializable]
    public class AudioGroupContext
    {
        public string entryFolder;
        public string entryContext;
        public List<AudioClip> allClips = new List<AudioClip>();
    }

    [System.Serializable]
    public class DictionaryAudio
    {
        public string dictionaryName;
        public string dictionaryType;
        public string pluralName;
        public AudioClip myAudioClip;
    }

    [System.Serializable]
    public class FootstepController
    {
        public AudioSource myAudioSource;
        public string currentGround;
        public float maxDelay;
        public List<FootstepSoundGroup> allFootstepGroups = new List<FootstepSoundGroup>();
    }

    [System.Serializable]
    public class FootstepSoundGroup
    {
        /// <summary>
        /// Compared exactly, without case folding, against the movement type passed to
        /// PlayFootSteps.
        /// </summary>
        public string groundName;
        public string groundAudioPool;
        public float minVol;
        public float maxVol;
    }

    /// <summary>
    /// Target for the mixer's "volume" parameter; Update lerps lerpVOVolume toward it every frame.
    /// </summary>
    public float savedPrevVOVolume = 0.0f;

    private float lerpVOVolume = 0.0f;

    public GameObject worldAudioPrefab;
    public GameObject worldAudioContainer;
    public GameObject worldAudioNodePrefab;
    /// <summary>
    /// Scales world-audio fade speed as (value + 1): 0 keeps the base speed, 1 doubles it.
    /// </summary>
    public float coverDoorFadeMultiplyer;
    /// <summary>
    /// Current decibel level for the world mixer groups, starting at -18 and lerped each frame
    /// toward the world or talking target.
    /// </summary>
    private float audioMixerGroupTarg = -18.0f;
    /// <summary>
    /// Handle of the running dictionary sequence, kept so StopOtherTalkingRoutines can stop that
    /// exact coroutine.
    /// </summary>
    private Coroutine dictionaryRoutine;

    /// <summary>
    /// Decibel targets for the world mixer groups: the talking value is used while CryptMaster is
    /// active and enabled, and the world value otherwise.
    /// </summary>
    public float worldAudioTalkingVolume;
    public float worldAudioWorldVolume;

    /// <summary>
    /// Enables the mic source and the micConnected flag only when at least one recording device
    /// exists; with none, Update never calls UpdateMic.
    /// </summary>
    public void SetupMic()
    {

        print("SETTING UP MIC!");
        if ( Microphone.devices.Length > 0 )
        {
            micConnected = true;
            micAudioSource.enabled = true;
        }
    }

    private void UpdateMic()
    {
       
        // Push-to-talk: recording is wanted only while Space is held.
        if ( Input.GetKey( KeyCode.Space ) )
        {
            isRecording = true;
        }
        else
        {
            isRecording = false;
        }

        if ( micConnected )
        {
            // Microphone calls with null use the default device.
            if ( Microphone.IsRecording( null ) )
            {
                if ( !isRecording )
                {
                    // Releasing Space ends the capture and plays the recorded clip back through
                    // micAudioSource.
                    Microphone.End( null );

                    micAudioSource.Play();

                }
            }
            else
            {
                //Start recording
                if ( isRecording )
                {

                    // Starts a looping 20-second buffer at FREQUENCY (44100 Hz) and assigns it as
                    // the source clip, so recording can be played back once it ends.
                    micAudioSource.clip = Microphone.Start( null , true , 20 , FREQUENCY );
                }
            }

        }

        // The exit input leaves the mic mode even while recording.
        if(myGameManager.myControlManager.ShowMenuExit("escape", "menu" ) )
        {
            ExitMic();
        }



    }

    /// <summary>
    /// Turns off the chatbot flag and the mic, then moves the current crypt script to the step
    /// named by progressFailStep and runs it.
    /// </summary>
    public void ExitMic()
    {
        myGameManager.myMiniGameManager.isChatbotActive = false;

        micConnected = false;
        Microphone.End( null );
        micAudioSource.enabled = false;

        if(myGameManager.myCryptMaster.currentCryptScript != null )
        {
            int myCounter = 0;
            // Steps are searched in list order with a case-insensitive name match, and myCounter
            // becomes the step index; only the first match runs, and without a match the script
            // position is left unchanged.
            foreach ( CryptmasterScript.EventStep e in myGameManager.myCryptMaster.currentCryptScript.allEventSteps )
            {
                if ( e.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.progressFailStep.ToLower() )
                {
                    myGameManager.myCryptMaster.currentCryptScriptStep = myCounter;

                        print("EXITING MIC!");
                        myGameManager.myCryptMaster.ProcessScript( myGameManager.myCryptMaster.currentCryptScript , false , false );

                    return;
                }
                myCounter++;
            }
        }
    }

    /// <summary>
    /// Sample rate in Hz passed to Microphone.Start.
    /// </summary>
    private const int FREQUENCY = 44100;

    [Header( "Microphone" )]
    private bool micConnected = false;

    public AudioSource micAudioSource;

    private bool isRecording;

    /// <summary>
    /// Only caches the GameManager found on the object named GAME_MANAGER.
    /// </summary>
    private void LoadDictionary()
    {
        myGameManager = GameObject.Find( "GAME_MANAGER" ).GetComponent<GameManager>();
    }

    void GetAudioGroupSubFolders()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
    }

    static void Recursive(string folder, List<AudioGroupContext> _targList, string _context)
    {

    }

    public void UpdateAudioGroups()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();

        
    }

    /// <summary>
    /// Starts every music and orchestral source at volume 0 so they keep playing in step, and
    /// Update can then fade the selected one in without restarting it.
    /// </summary>
    public void Process()
    {
        if ( isLoadingAudioManager == false )
        {
            foreach ( AudioSource y in allMusic )
            {
                y.Play();
                y.volume = 0.0f;
            }

            foreach ( AudioSource y in allOrchestralMusic )
            {
                y.Play();
                y.volume = 0.0f;
            }

            currentMusic = startMusic;
        }
    }

    /// <summary>
    /// Slot mapping used by both this and PlayOrchestralAudio: "battle" is 2, "talk" is 3, "world"
    /// covers 0 and 1; any other string does nothing.
    /// </summary>
    public void StopOrchestralAudio( string _orchType )
    {
        if ( _orchType == "battle" )
        {
            allOrchestralMusic[2].Stop();
        }

        if ( _orchType == "talk" )
        {
            allOrchestralMusic[3].Stop();
        }

        if ( _orchType == "world" )
        {
            allOrchestralMusic[0].Stop();
            allOrchestralMusic[1].Stop();
        }
    }

    public void PlayOrchestralAudio( string _orchType )
    {
        if ( _orchType == "battle" )
        {
            allOrchestralMusic[2].Play();
        }

        if ( _orchType == "talk" )
        {
            allOrchestralMusic[3].Play();
        }

        if ( _orchType == "world" )
        {
            allOrchestralMusic[0].Play();
            allOrchestralMusic[1].Play();
        }
    }

    /// <summary>
    /// Selects world music by music profile name, swapping between slots 0 and 1 so Update
    /// crossfades from the old track to the new one, and sets up the overlay on slot 4.
    /// </summary>
    public void SetMapAudio( string _musicName )
    {
        print(_musicName + " setting map music!");

        // An empty name clears the selection, so the current world track fades out.
        if(_musicName == "")
        {
            currentOrchestralMusic = -1;
        }

        bool myIsNewTrack = true;

        //CHECK CURRENT TRACK (PREVENT FROM IT RESTARTING!)
        int myCounter = 0;
        // The name is compared case-sensitively with the clip on the currently selected slot; if
        // it matches, nothing below runs and the playing track is not restarted.
        foreach ( AudioSource a in allOrchestralMusic )
        {
            if ( currentOrchestralMusic == myCounter && _musicName == a.clip.name )
            {
                myIsNewTrack = false;
            }
            myCounter++;
        }

        if ( myIsNewTrack == true )
        {
            // Profile names are compared in lower case from here on.
            _musicName = _musicName.ToLower();

            foreach ( MusicProfile m in myGameManager.myCryptMaster.allMusicProfiles )
            {
                if ( m.musicProfileName.ToLower() == _musicName )
                {
                    // Only the first option of a matching profile is examined: the loop breaks on
                    // a missing clip and after handling a present one.
                    foreach ( MusicProfile.MusicProfileOptions p in m.allMusicProfileOptions )
                    {
                        AudioClip myNextAudioClip = p.myClip;

                        if ( !myNextAudioClip )
                        {
                            break;
                        }
                        else
                        {
                            // Swapping slots means the previous track keeps playing on the other
                            // slot while Update fades it down; from -1, 2 or 3 the choice is
                            // always 0.
                            if ( currentOrchestralMusic == 0 )
                            {
                                currentOrchestralMusic = 1;
                            }
                            else
                            {
                                currentOrchestralMusic = 0;
                            }

                            //HANDLE OVERLAYING TRACKS
                            string myOverlayingFilename = GetMusicPropertOverlay( myNextAudioClip.name ).ToLower();
                            // The overlay clip changes only when the name resolves to a clip
                            // different from slot 4's current one; its time is copied from the
                            // newly selected slot, read before that slot's clip is replaced below,
                            // and only when that time is inside the overlay clip's length.
                            if ( myOverlayingFilename != "" )
                            {
                                foreach ( AudioClip a in allWorldOrchestral )
                                {
                                    if ( a && a.name.ToLower() == myOverlayingFilename && allOrchestralMusic[ 4 ].clip != a )
                                    {
                                        print( "setting overlay track: " + myOverlayingFilename );

                                        allOrchestralMusic[ 4 ].clip = a;

                                        if ( allOrchestralMusic[ currentOrchestralMusic ].clip )
                                        {
                                            if ( allOrchestralMusic[ currentOrchestralMusic ].time < allOrchestralMusic[ 4 ].clip.length )
                                            {
                                                allOrchestralMusic[ 4 ].time = allOrchestralMusic[ currentOrchestralMusic ].time;
                                                allOrchestralMusic[ 4 ].Play();
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // With no overlay property, slot 4 is stopped, not faded.
                                allOrchestralMusic[ 4 ].Stop();
                            }

                            // If the chosen slot already holds a clip with the same name, it keeps
                            // playing; otherwise it restarts at volume 0 and Update fades it in.
                            if ( allOrchestralMusic[ currentOrchestralMusic ].clip.name != myNextAudioClip.name )
                            {
                                allOrchestralMusic[ currentOrchestralMusic ].clip = myNextAudioClip;
                                allOrchestralMusic[ currentOrchestralMusic ].volume = 0;
                                allOrchestralMusic[ currentOrchestralMusic ].Play();
                            }
                            break;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies every field of the voice profile into exposed mixer parameters; the pitch values are
    /// divided by 100, and the rest pass through unchanged.
    /// </summary>
    private void SetVoiceVars( VoiceProfile v )
    {
        // Scales attenuation by speech volume over 70, so a speech setting of 70 keeps it
        // unchanged; Update writes the same parameter every frame from savedPrevVOVolume, so this
        // scaled value holds only until the next Update.
        audioMixer.SetFloat( "volume" , v.attenuation_volume * ( myGameManager.mySaveManager.speechVolume / 70.0f ) );

        savedPrevVOVolume = v.attenuation_volume;

        audioMixer.SetFloat( "pitch01" , v.pitch / 100.0f );
        audioMixer.SetFloat( "pitch02" , v.pitch / 100.0f );

        audioMixer.SetFloat( "pitchPost01" , v.pitchPost / 100.0f );

        audioMixer.SetFloat( "pitchFFT01" , v.pitchFFT );
        audioMixer.SetFloat( "pitchOverlap01" , v.pitchOverlap );
        audioMixer.SetFloat( "pitchMax01" , v.pitchMax );

        audioMixer.SetFloat( "lowpass_cutoffFreq" , v.lowpass_cutoffFreq );
        audioMixer.SetFloat( "lowpass_Resonance" , v.lowpass_Resonance );

        audioMixer.SetFloat( "compressor_threshold" , v.compressor_threshold );
        audioMixer.SetFloat( "compressor_attack" , v.compressor_attack );
        audioMixer.SetFloat( "compressor_release" , v.compressor_release );
        audioMixer.SetFloat( "compressor_makeupgain" , v.compressor_makeupgain );

        audioMixer.SetFloat( "sfxreverb_drylevel" , v.sfxreverb_drylevel );
        audioMixer.SetFloat( "sfxreverb_room" , v.sfxreverb_room );

        audioMixer.SetFloat( "sfxreverb_roomhHF" , v.sfxreverb_roomhHF );

        audioMixer.SetFloat( "sfxreverb_decaytime" , v.sfxreverb_decaytime );
        audioMixer.SetFloat( "sfxreverb_decayHFratio" , v.sfxreverb_decayHFratio );

        audioMixer.SetFloat( "sfxreverb_reflections" , v.sfxreverb_reflections );
        audioMixer.SetFloat( "sfxreverb_reflectdelay" , v.sfxreverb_reflectdelay );

        audioMixer.SetFloat( "sfxreverb_reverb" , v.sfxreverb_reverb );
        audioMixer.SetFloat( "sfxreverb_reverbDelay" , v.sfxreverb_reverbDelay );

        audioMixer.SetFloat( "sfxreverb_diffusion" , v.sfxreverb_diffusion );
        audioMixer.SetFloat( "sfxreverb_density" , v.sfxreverb_density );

        audioMixer.SetFloat( "sfxreverb_HFReference" , v.sfxreverb_HFReference );
        audioMixer.SetFloat( "sfxreverb_roomLF" , v.sfxreverb_roomLF );
        audioMixer.SetFloat( "sfxreverb_LFReference" , v.sfxreverb_LFReference );
    }

    /// <summary>
    /// A forced profile skips the name search; otherwise the first profile whose name matches
    /// case-insensitively is applied.
    /// </summary>
    public void SetVoiceProfile( string _voiceProfileName , VoiceProfile _forceProfile = null )
    {
        bool foundProfile = false;

        if ( !_forceProfile )
        {

            foreach ( VoiceProfile e in myGameManager.mySaveManager.allVoiceProfiles )
            {
                if ( e.profileName.ToLower() == _voiceProfileName.ToLower() )
                {
                    SetVoiceVars( e );
                    foundProfile = true;
                    break;
                }
            }

            // With no match, the mixer keeps its previous voice settings.
            if ( !foundProfile )
            {
                print( "ERROR: NO VOICE PROFILE ASSIGNED!" );
                return;
            }

        }
        else
        {
            SetVoiceVars( _forceProfile );
        }


    }

    /// <summary>
    /// Writes identical backdrop reverb values to the parameter sets ending in 01 and 02.
    /// </summary>
    public void SetReverbType( Backdrop _currBackdrop )
    {
        audioMixer.SetFloat( "revDry01" , _currBackdrop.dryLevel );
        audioMixer.SetFloat( "revDecay01" , _currBackdrop.decayTime );
        audioMixer.SetFloat( "revDelay01" , _currBackdrop.reverbDelay );
        audioMixer.SetFloat( "revRoom01" , _currBackdrop.roomLevel );
        audioMixer.SetFloat( "revReverb01" , _currBackdrop.reverb );

        audioMixer.SetFloat( "revDry02" , _currBackdrop.dryLevel );
        audioMixer.SetFloat( "revDecay02" , _currBackdrop.decayTime );
        audioMixer.SetFloat( "revDelay02" , _currBackdrop.reverbDelay );
        audioMixer.SetFloat( "revRoom02" , _currBackdrop.roomLevel );
        audioMixer.SetFloat( "revReverb02" , _currBackdrop.reverb );
    }

    /// <summary>
    /// Re-evaluates each non-manual world emitter whose map piece has a node, then handles manual
    /// emitters.
    /// </summary>
    public void UpdateAllWorldAudio()
    {
        print( "UPDATING ALL WORLD AUDIO!" );

        foreach ( WorldAudio w in allWorldAudio )
        {
            if ( w && w.myMapPiece != null )
            {
                //IF ITS NOT MANUAL AND THE MAP PIECE IS KNOWN
                if ( w.isManual == false && w.myMapPiece.myNode )
                {
                    int myCounter = 0;
                    // Flag entries line up with node.allAudio by index, so entry n selects the
                    // sound named allAudio[n]; entries run in order on the same WorldAudio, so a
                    // later entry's result acts after an earlier one's.
                    foreach ( LevelNode.saveFlags a in w.myMapPiece.myNode.allAudioFlags )
                    {
                        bool myAllFlagsValid = true;
                        foreach ( string s in a.allFlags )
                        {
                            // An entry passes only when every non-empty flag is set; empty strings
                            // are ignored, so an entry with only empty flags always passes.
                            if ( s != "" && myGameManager.mySaveManager.CheckFlag( s ) == false )
                            {
                                print( "flag failed" + s );
                                myAllFlagsValid = false;
                                break;
                            }
                        }

                        if ( myAllFlagsValid == true )
                        {
                            AudioClip audioClipPool = null;
                            bool foundAudioPool = false;

                            //LOOK FOR AUDIO POOL
                            foreach ( SaveManager.AudioPool x in myGameManager.mySaveManager.allAudioPools )
                            {
                                // Named pools win over generic clips, and a pool with no audio is
                                // skipped; the index check keeps extra flag entries from reading
                                // past allAudio.
                                if ( myCounter < w.myMapPiece.myNode.allAudio.Count && x.audioName.ToLower() == w.myMapPiece.myNode.allAudio[ myCounter ].ToLower() && x.allAudio.Count > 0 )
                                {
                                    audioClipPool = ParsePoolClip( x );

                                    w.Process( audioClipPool );

                                    foundAudioPool = true;
                                    break;
                                }
                            }

                            //NO POOL FOUND CHECK FOR AUDIO!
                            if ( foundAudioPool == false )
                            {
                                // The object is activated before the generic search, so it stays
                                // active even when no clip matches.
                                w.gameObject.SetActive( true );

                                foreach ( AudioClip f in myGameManager.mySaveManager.allGenericAudio )
                                {
                                    if ( myCounter < w.myMapPiece.myNode.allAudio.Count && f.name.ToLower() == w.myMapPiece.myNode.allAudio[ myCounter ].ToLower() )
                                    {
                                        audioClipPool = f;

                                        foundAudioPool = true;

                                        w.Process( audioClipPool );

                                        break;

                                    }
                                }
                            }

                        }
                        else
                        {
                            // A failed flag check deactivates the emitter's object.
                            w.gameObject.SetActive( false );

                        }
                        myCounter++;
                    }

                }
            }
        }

        // Manual emitters are handled after the node-driven pass on every call.
        UpdateManualWorldAudio();
    }


    /// <summary>
    /// Same pool-then-generic lookup as UpdateAllWorldAudio, but keyed by each manual emitter's
    /// currentAudio with no flag checks; the generic fallback logs the emitter's map coordinates.
    /// </summary>
    private void UpdateManualWorldAudio()
    {
        foreach ( WorldAudio w in allWorldAudio )
        {
            if ( w )
            {
                if ( w.isManual == true )
                {
                    AudioClip audioClipPool = null;
                    bool foundAudioPool = false;

                    //LOOK FOR AUDIO POOL
                    foreach ( SaveManager.AudioPool x in myGameManager.mySaveManager.allAudioPools )
                    {
                        if ( x.audioName.ToLower() == w.currentAudio.ToLower() && x.allAudio.Count > 0 )
                        {
                            audioClipPool = ParsePoolClip( x );

                            w.Process( audioClipPool );

                            foundAudioPool = true;
                            break;
                        }
                    }

                    //NO POOL FOUND CHECK FOR AUDIO!
                    if ( foundAudioPool == false )
                    {
                        foreach ( AudioClip a in myGameManager.mySaveManager.allGenericAudio )
                        {
                            if ( a.name.ToLower() == w.currentAudio.ToLower() )
                            {
                                audioClipPool = a;
                                print( "ERROR: CANNOT FIND AUDIO WORLD POOL: " + w.currentAudio + " on location: " + w.myMapPiece.xPos.ToString() + " " + w.myMapPiece.yPos.ToString() );

                                foundAudioPool = true;
                                w.Process( audioClipPool );
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a coloured, uniformly scaled marker as a child at the target's position, but only when
    /// the test bot is not in release mode.
    /// </summary>
    public void GenerateVisualWorldAudioNode( Transform _targTransform , Color _targColor , float _targScale )
    {
        if ( myGameManager.myTestBot.releaseMode == false )
        {
            GameObject myAudioNode = Instantiate( worldAudioNodePrefab.gameObject );
            myAudioNode.transform.parent = _targTransform;
            myAudioNode.transform.position = _targTransform.position;
            myAudioNode.GetComponent<Renderer>().material.SetColor( "_Color" , _targColor );
            myAudioNode.transform.localScale = Vector3.one * _targScale;
        }
    }

    /// <summary>
    /// Loads a matching talking clip on slot 3 and selects that slot; the clip restarts at volume 0
    /// only when it differs from the loaded one.
    /// </summary>
    public void SetTalkingAudio( string _musicName )
    {
        foreach ( AudioClip m in allTalkingOrchestral )
        {
            if ( m != null && m.name.ToLower() == _musicName.ToLower() )
            {
                currentOrchestralMusic = 3;

                if ( allOrchestralMusic[ currentOrchestralMusic ].clip != m )
                {
                    print( "WARNING: CHANGING TALKING AUDIO: " + _musicName );

                    allOrchestralMusic[ currentOrchestralMusic ].clip = m;
                    allOrchestralMusic[ currentOrchestralMusic ].volume = 0.0f;
                    allOrchestralMusic[ currentOrchestralMusic ].Play();
                }
            }
        }
    }

    /// <summary>
    /// Same as SetTalkingAudio for battle clips on slot 2.
    /// </summary>
    public void SetBattleAudio( string _musicName , bool _beginAtStart )
    {
        foreach ( AudioClip m in allBattleOrchestral )
        {
            if ( m != null && m.name.ToLower() == _musicName.ToLower() )
            {
                currentOrchestralMusic = 2;

                if ( allOrchestralMusic[ currentOrchestralMusic ].clip != m )
                {
                    allOrchestralMusic[ currentOrchestralMusic ].clip = m;
                    allOrchestralMusic[ currentOrchestralMusic ].volume = 0.0f;

                    if ( !_beginAtStart )
                    {
                        // A random start in the first half of the clip, so a 120-second clip
                        // begins somewhere between 0 and 60 seconds.
                        allOrchestralMusic[ currentOrchestralMusic ].time = UnityEngine.Random.Range( 0.0f , m.length / 2 );
                    }
                    else
                    {
                        allOrchestralMusic[ currentOrchestralMusic ].time = 0.0f;
                    }

                    allOrchestralMusic[ currentOrchestralMusic ].Play();
                }
            }
        }
    }

    /// <summary>
    /// Menu music plays on its own source outside the orchestral slots and starts only if the clip
    /// differs from the current one.
    /// </summary>
    public void SetMainMenuAudio( string _musicName )
    {
        foreach ( AudioClip m in allMenuOrchestral )
        {
            if ( m != null && m.name.ToLower() == _musicName.ToLower() && mainMenuSource.clip != m )
            {
                mainMenuSource.clip = m;
                // Only a starting level: Update lerps mainMenuSource.volume every frame toward
                // myOrchestralBaseVolume or 0.
                mainMenuSource.volume = GetMusicPropertyVolume( m.name );
                mainMenuSource.Play();
            }
        }
    }

    /// <summary>
    /// Returns the first matching musicVolume, or 1.0 when no property names the clip.
    /// </summary>
    float GetMusicPropertyVolume( string _musicName )
    {
        float myNoise = 1.0f;

        _musicName = _musicName.ToLower();
        foreach ( MusicProperties a in allMusicProperties )
        {
            if ( _musicName == a.musicClip.ToLower() )
            {
                myNoise = a.musicVolume;
                break;
            }
        }
        return myNoise;
    }

    /// <summary>
    /// Returns the first matching overlay name, or an empty string when no property names the clip.
    /// </summary>
    string GetMusicPropertOverlay( string _musicName )
    {
        string myNoise = "";

        _musicName = _musicName.ToLower();
        foreach ( MusicProperties a in allMusicProperties )
        {
            if ( _musicName == a.musicClip.ToLower() )
            {
                myNoise = a.overlayTrack;
                break;
            }
        }
        return myNoise;
    }



    /// <summary>
    /// Chooses one clip from a pool, either in sequence or at random according to the pool's entry
    /// in allAudioPoolProperties; a pool without an entry is always random.
    /// </summary>
    private AudioClip ParsePoolClip( SaveManager.AudioPool _targPool )
    {
        AudioClip nextClip = null;
        bool isLinear = false;
        int linearUpdate = 0;

        foreach ( SaveManager.AudioPoolProperties p in myGameManager.mySaveManager.allAudioPoolProperties )
        {
            // poolName is compared as stored against the lowered pool name, so only lower-case
            // property names can match.
            if ( p.poolName == _targPool.audioName.ToLower() )
            {
                // isLinear is read before the repeat logic below, so switching to random takes
                // effect from the next call.
                isLinear = p.isLinear;

                // While makeRandomAfterRepeats is set, each call increments the counter until it
                // exceeds repeatCount, then linear and the repeat option are switched off: with
                // repeatCount 2 the counter goes 0 to 3 over three calls, and the fourth call is
                // the last linear pick.
                if ( p.makeRandomAfterRepeats == true )
                {
                    if ( p.currentRepeatCount <= p.repeatCount )
                    {
                        p.currentRepeatCount++;
                    }
                    else
                    {
                        p.makeRandomAfterRepeats = false;
                        p.isLinear = false;
                    }
                }

                // The position advances before it is used and wraps at the pool size: with three
                // clips and a state of 0, calls return indices 1, 2, 0, 1.
                p.currentLinearState++;
                if ( p.currentLinearState >= _targPool.allAudio.Count )
                {
                    p.currentLinearState = 0;
                }

                linearUpdate = p.currentLinearState;


                break;
            }
        }

        // nextClip is reassigned on each pass, so the value from the last pass is returned; an
        // empty pool skips the loop entirely.
        foreach ( AudioClip c in _targPool.allAudio )
        {
            if ( isLinear == true )
            {
                int currContext = Mathf.Clamp( linearUpdate , 0 , _targPool.allAudio.Count );

                nextClip = _targPool.allAudio[ currContext ];
            }
            else
            {
                nextClip = _targPool.allAudio[ UnityEngine.Random.Range( 0 , _targPool.allAudio.Count ) ];
            }
        }

        // A missing pick, including from an empty pool, is replaced by the CryptMaster blank clip.
        if ( !nextClip )
        {
            nextClip = myGameManager.myCryptMaster.blankClip;
        }

        return nextClip;
    }

    /// <summary>
    /// Starts the spoken sequence for a dictionary word plus a pool clip and returns its expected
    /// length in seconds.
    /// </summary>
    public float PlayDelayedDictionary( string _audioName , string _poolName, int _startPos )
    {
        AudioClip audioClip = null;
        AudioClip audioClipPool = null;
        float myDelay = 0.0f;

        foreach ( DictionaryAudio m in allCMDictionary )
        {
            if ( m.dictionaryName.ToLower() == _audioName.ToLower() )
            {
                audioClip = m.myAudioClip;
                // With a word found but no matching pool, the word clip's length is returned and
                // nothing plays; with no word found, 0 is returned.
                myDelay = audioClip.length;
                break;
            }
        }

        foreach ( SaveManager.AudioPool x in myGameManager.mySaveManager.allAudioPools )
        {
            if ( x.audioName.ToLower() == _poolName.ToLower() )
            {
                audioClipPool = ParsePoolClip( x );
                break;
            }
        }

        if ( audioClip != null && audioClipPool != null )
        {
            string myMiddlePoolClipEnd = audioClipPool.name;

            // Position 1 also uses the pool clip name with "_End" appended for the closing line.
            if ( _startPos == 1 )
            {
                myMiddlePoolClipEnd = audioClipPool.name + "_End";
            }

            // Only the two clip lengths are summed, so the result leaves out the padding waits in
            // the coroutine and the "_End" clip.
            myDelay = audioClip.length + audioClipPool.length;
            dictionaryRoutine = StartCoroutine( DelayedPlayDictionary( audioClip.name , audioClipPool.name , _startPos , myMiddlePoolClipEnd ) );
        }

        return myDelay;
    }

    /// <summary>
    /// Stops the sequence both by method name, which covers runs started with the string overload,
    /// and by the stored handle.
    /// </summary>
    public void StopOtherTalkingRoutines()
    {
        StopCoroutine( "DelayedPlayDictionary" );
        if ( dictionaryRoutine != null )
        {
            StopCoroutine( dictionaryRoutine );
            dictionaryRoutine = null;
        }
    }

    IEnumerator DelayedPlayDictionary( string _audioName , string _poolClip , int _startPos , string _middlePoolClipEnd )
    {
        // DEFAULT WAY >
        if ( _startPos <= 0 )
        {
            // Positions 0 and below play the pool clip, wait its length plus 0.25 s, then play the
            // word. The sequence stops if CryptMaster is running or about to run, checked right
            // after a clip starts and again after each wait.
            float myAudioLength = myGameManager.myCryptMaster.SetTalkingClips( _poolClip , "" , _audioName + "?" , true , false ); // PLAY "WHAT'S THAT? WHAT DOES IT SAY?
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }

            yield return new WaitForSeconds( myAudioLength + 0.25f );
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }


            myGameManager.myCryptMaster.SetTalkingClips( _audioName , "" , _audioName + "?" , true , true ); // PLAY "IT SAYS,    THIS IS A HAMMER. OR SOMETHING (OR MMMmMMM OOO)
        }

        // "HOW DO I SAY HAMMER? A? B? 
        if ( _startPos == 1 )
        {
            // The two subtitle lookups run before any clip plays; their return values are not
            // used.
            myGameManager.mySubtitleManager.ReturnSubtitle( _poolClip );
            myGameManager.mySubtitleManager.ReturnSubtitle( _middlePoolClipEnd );

            float myAudioLength = myGameManager.myCryptMaster.SetTalkingClips( _poolClip , "" , _audioName + "? " , true , false ); // PLAY "HOW DO I SAY?
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }

            yield return new WaitForSeconds( myAudioLength + 0.1f );
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }

            // The word clip is not followed by the running check, only the wait after it.
            myAudioLength = myGameManager.myCryptMaster.SetTalkingClips( _audioName , "" , "" , true , false ); // PLAY "HAMMER?

            yield return new WaitForSeconds( myAudioLength + 0.35f );
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }


            myGameManager.myCryptMaster.SetTalkingClips( _middlePoolClipEnd , "" , "" , true , true ); // PLAY "AND IT SAYS x" 
        }


        if ( _startPos >= 2 ) // "A HAMMER? HOW DO I SAY?
        {
            // Positions 2 and above reverse the order: the word first, then the pool clip after
            // its length plus 0.35 s.
            float myAudioLength = myGameManager.myCryptMaster.SetTalkingClips( _audioName , _audioName + "?" , "" , true , false ); // PLAY "HAMMER! 
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }

            yield return new WaitForSeconds( myAudioLength + 0.35f );
            if ( myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() )
            {
                yield break;
            }

            myGameManager.myCryptMaster.SetTalkingClips( _poolClip , _audioName + "?" , "" , true , true ); // PLAY "AND IT SAYS x" 
        }
    }


    /// <summary>
    /// Returns a coroutine only; the caller must pass it to StartCoroutine.
    /// </summary>
    public IEnumerator DelayedPlayGenericAudio( string _audioName , float _delay )
    {
        yield return new WaitForSeconds( _delay );

        PlayGenericAudio( _audioName );
    }

    /// <summary>
    /// Plays one footstep per living character using that character's controller; the counter
    /// advances for dead characters too, so the controller list stays aligned with the HUD list.
    /// </summary>
    public void PlayFootSteps( string _movementType )
    {
        int myCounter = 0;
        foreach ( CharacterHUD h in myGameManager.allCharacterUI )
        {
            if ( !h.isDead )
            {
                foreach ( FootstepSoundGroup f in allFootstepControllers[ myCounter ].allFootstepGroups )
                {
                    if ( f.groundName == _movementType )
                    {
                        // Only the first ground group with a matching name is used, and the pool
                        // name is lowered before lookup.
                        AudioClip myNextClip = ReturnPoolAudio( f.groundAudioPool.ToLower() );
                        // The volume is randomised on the source itself within [minVol, maxVol]
                        // before PlayOneShot.
                        allFootstepControllers[ myCounter ].myAudioSource.volume = UnityEngine.Random.Range( f.minVol , f.maxVol );
                        allFootstepControllers[ myCounter ].myAudioSource.PlayOneShot( myNextClip );
                        break;
                    }
                }
            }
            myCounter++;
        }
    }



    /// <summary>
    /// Tries a generic clip first and a pool second; when neither matches, PlayPoolAudio also plays
    /// noClipFound.
    /// </summary>
    public bool PlayPoolOrGeneric( string _audioName )
    {
        bool foundPool = false;
        foundPool = PlayGenericAudio( _audioName );

        if ( !foundPool )
        {
            foundPool = PlayPoolAudio( _audioName );
        }

        return foundPool;
    }

    public bool PlayGenericAudio( string _audioName )
    {
        bool isFound = false;

        foreach ( AudioClip a in myGameManager.mySaveManager.allGenericAudio )
        {
            if ( a.name.ToLower() == _audioName.ToLower() )
            {
                PlayClip( a );
                isFound = true;
                break;
            }
        }

        return isFound;
    }

    /// <summary>
    /// Lookup order is pool, then generic, then speech; a generic miss returns noClipFound, which
    /// also sends the search on to speech.
    /// </summary>
    public AudioClip ReturnPoolOrGeneric( string _audioName )
    {
        _audioName = _audioName.ToLower(); //i do this because i know all my audio names etc are lower case.

        AudioClip audioClip = ReturnPoolAudio( _audioName );

        if ( !audioClip )
        {
            audioClip = ReturnGenericAudio( _audioName );
        }

        // If speech also misses, ReturnSpeechAudio returns noClipFound, so the result is null only
        // when that field is null.
        if ( !audioClip || audioClip == myGameManager.mySaveManager.noClipFound )
        {
            audioClip = ReturnSpeechAudio( _audioName );
        }

        return audioClip;
    }

    /// <summary>
    /// Both this and ReturnSpeechAudio return the first case-insensitive name match, or
    /// noClipFound.
    /// </summary>
    public AudioClip ReturnGenericAudio( string _audioName )
    {
        AudioClip foundAudioClip = myGameManager.mySaveManager.noClipFound;

        foreach ( AudioClip a in myGameManager.mySaveManager.allGenericAudio )
        {
            if ( a.name.ToLower() == _audioName.ToLower() )
            {
                foundAudioClip = a;
                break;
            }
        }

        return foundAudioClip;
    }

    public AudioClip ReturnSpeechAudio( string _audioName )
    {
        AudioClip foundAudioClip = myGameManager.mySaveManager.noClipFound;

        foreach ( AudioClip a in myGameManager.mySaveManager.allSpeachAudio )
        {
            if ( a.name.ToLower() == _audioName.ToLower() )
            {
                foundAudioClip = a;
                break;
            }
        }

        return foundAudioClip;
    }

    /// <summary>
    /// Unlike the generic lookups, returns null when no pool matches.
    /// </summary>
    public AudioClip ReturnPoolAudio( string _audioName )
    {
        AudioClip foundAudioClip = null;
        bool isFound = false;

        foreach ( SaveManager.AudioPool a in myGameManager.mySaveManager.allAudioPools )
        {
            // Pools with no audio are never matched, and each one scanned before the match prints
            // an error.
            if ( a.allAudio.Count > 0 )
            {
                if ( a.audioName.ToLower() == _audioName.ToLower() )
                {
                    foundAudioClip = ParsePoolClip( a );
                    isFound = true;
                    break;
                }
            }
            else
            {
                print( "ERROR: YOU HAVE NOT ASSIGNED ANY AUDIO TO THIS POOL: " + a.audioName );
            }
        }

        return foundAudioClip;
    }

    /// <summary>
    /// Silences every orchestral slot at once, not only the talking slot; Update then fades the
    /// selected slot back up.
    /// </summary>
    public void QuietTalkingMusics()
    {
        for ( int s = 0; s < allOrchestralMusic.Count; s++ )
        {
            allOrchestralMusic[ s ].volume = 0.0f;
        }
    }

    /// <summary>
    /// The coroutine handle is not kept, so StopOtherTalkingRoutines does not cancel it.
    /// </summary>
    public void DelayedPlayPoolAudio(string _audioName, float _delay)
    {
        StartCoroutine( DelayedPoolAudioDelayed( _audioName , _delay ) );
    }

    private IEnumerator DelayedPoolAudioDelayed( string _audioName , float _delay )
    {
        yield return new WaitForSeconds( _delay );

        PlayPoolAudio( _audioName );
    }

    public bool PlayPoolAudio( string _audioName  )
    {
        AudioClip foundAudioClip = myGameManager.mySaveManager.noClipFound;
        bool isFound = false;

        // An empty name returns false without playing anything.
        if ( _audioName != "" )
        {

            foreach ( SaveManager.AudioPool a in myGameManager.mySaveManager.allAudioPools )
            {
                if ( a.audioName.ToLower() == _audioName.ToLower() )
                {
                    if ( a.allAudio.Count > 0 )
                    {
                        foundAudioClip = ParsePoolClip( a );

                        PlayClip( foundAudioClip );

                        isFound = true;
                        break;
                    }
                    else
                    {
                        print( "ERROR: YOU HAVE NOT ASSIGNED ANY AUDIO TO THIS POOL: " + _audioName );
                    }
                }
            }

            // A miss still plays noClipFound so the failure can be heard, and returns false.
            if ( !isFound )
            {
                PlayClip( foundAudioClip );
                print( "ERROR: CANNOT FIND POOL: " + _audioName );
            }
        }
        return isFound;

    }

    /// <summary>
    /// Same lookup as ReturnPoolAudio, but a miss returns noClipFound and logs once, without
    /// logging empty pools.
    /// </summary>
    public AudioClip AssignAudioPool( string _poolName )
    {
        AudioClip foundAudioClip = myGameManager.mySaveManager.noClipFound;
        bool isFound = false;

        foreach ( SaveManager.AudioPool a in myGameManager.mySaveManager.allAudioPools )
        {
            if ( a.allAudio.Count > 0 )
            {
                if ( a.audioName.ToLower() == _poolName.ToLower() )
                {
                    foundAudioClip = ParsePoolClip( a );

                    isFound = true;
                    break;
                }
            }
        }

        if ( !isFound )
        {
            print( "USER ERROR: CANNOT FIND AUDIOPOOL: " + _poolName );
        }


        return foundAudioClip;
    }

    /// <summary>
    /// Plays a one-shot on effects layer 0, scaled by the clip's entry in allAudioVolumes: an entry
    /// of 80 gives a scale of 0.8 on top of the source's own volume, and no entry gives 1.
    /// </summary>
    public void PlayClip( AudioClip _clip )
    {

        float myNoise = 1.0f;

        foreach ( SaveManager.AudioVolumes a in myGameManager.mySaveManager.allAudioVolumes )
        {
            // Names are compared exactly, so case must match.
            if ( a.audioName == _clip.name )
            {
                myNoise = a.audioVolume / 100.0f;
                break;
            }
        }

        effectsLayers[ 0 ].PlayOneShot( _clip , myNoise );
    }

    /// <summary>
    /// Replaces whatever mainMenuSpeech is playing; the one-shot variant below layers over it
    /// instead.
    /// </summary>
    public void PlayIntroClip( AudioClip _clip )
    {
        mainMenuSpeech.volume = 1.0f;
        mainMenuSpeech.clip = _clip;
        mainMenuSpeech.Play();
    }

    public void PlayIntroClipOneShot(AudioClip _clip)
    {
        mainMenuSpeech.PlayOneShot(_clip);
    }

    public void ClearVOAudio()
    {
        talkingSource.Stop();
        talkingSourceActual.Stop();
    }

    /// <summary>
    /// Uses the last idle layer in list order: with layers [playing, idle, idle] the third is used.
    /// </summary>
    public void PlayVOClip( AudioClip _clip )
    {
        AudioSource myFreeAudioSource = null;

        foreach ( AudioSource a in allVOLayers )
        {
            if ( a.isPlaying == false )
            {
                myFreeAudioSource = a;
            }
        }

        // When all layers are busy, a random one is interrupted.
        if ( myFreeAudioSource == null )
        {
            myFreeAudioSource = allVOLayers[ UnityEngine.Random.Range( 0 , allVOLayers.Count ) ];
        }

        myFreeAudioSource.clip = _clip;
        myFreeAudioSource.Play();
    }

    /// <summary>
    /// Uses speechVolume as a percentage; a missing test source is ignored.
    /// </summary>
    public void PlayTestVOClip( AudioClip _clip )
    {
        if ( myTestVOSource )
        {
            myTestVOSource.volume = myGameManager.mySaveManager.speechVolume / 100.0f;
            myTestVOSource.clip = _clip;
            myTestVOSource.Play();
        }
    }

    /// <summary>
    /// Sets levels at once, skipping Update's fades: effects and the selected music and orchestral
    /// sources get coreVolume, and every other source gets 0, including overlay slot 4 unless it is
    /// selected.
    /// </summary>
    public void UpdateVolume()
    {
        foreach ( AudioSource a in effectsLayers )
        {
            a.volume = coreVolume;
        }

        for ( int s = 0; s < allMusic.Count; s++ )
        {
            AudioSource thisAudioSource = allMusic[ s ];

            if ( s == currentMusic )
            {
                thisAudioSource.volume = coreVolume;
            }
            else
            {
                thisAudioSource.volume = 0.0f;
            }
        }

        for ( int s = 0; s < allOrchestralMusic.Count; s++ )
        {
            AudioSource thisAudioSource = allOrchestralMusic[ s ];

            if ( s == currentOrchestralMusic )
            {
                thisAudioSource.volume = coreVolume;
            }
            else
            {
                thisAudioSource.volume = 0.0f;
            }
        }
    }
    
    /// <summary>
    /// Fades world emitters in or out, removes those that have faded out, and sets the world,
    /// ambient and effects mixer levels each frame.
    /// </summary>
    void WorldAudioVolume()
    {
        List<WorldAudio> deleteWorldAudioList = new List<WorldAudio>();
        List<WorldAudio> myAllAudioSourcesList = new List<WorldAudio>();

        foreach(WorldAudio myAudio in allWorldAudio)
        {
            if(myAudio)
            {
                myAllAudioSourcesList.Add( myAudio );
            }
        }

        foreach ( WorldAudio myAudio in myGameManager.myWorldManager.allPersistAudioList )
        {
            if ( myAudio )
            {
                myAllAudioSourcesList.Add( myAudio );
            }
        }

        // Emitters from both lists are handled alike, but only once processed and with an
        // AudioSource.
        foreach ( WorldAudio w in myAllAudioSourcesList )
        {
            if ( w && w.hasProcessed && w.myAudioSource )
            {

                if ( w.isFadingOut == true )
                {
                    if ( w.myAudioSource.volume > 0.0f )
                    {
                        // Fading out loses fadeOutSpeed * 0.2 * (multiplier + 1) volume per
                        // second: with speed 1 and multiplier 0, a volume of 1 reaches 0 in 5
                        // seconds.
                        w.myAudioSource.volume -= w.fadeOutSpeed * Time.deltaTime * 0.2f * ( coverDoorFadeMultiplyer + 1 );
                    }
                    else
                    {
                        deleteWorldAudioList.Add( w );
                    }
                }
                else
                {
                    if ( w.myAudioSource.volume < w.audioVolume )
                    {
                        // Fading in gains fadeInSpeed * 0.15 * (multiplier + 1) per second until
                        // audioVolume is reached: speed 1 takes 4 seconds from 0 to 0.6.
                        w.myAudioSource.volume += w.fadeInSpeed * Time.deltaTime * 0.15f * ( coverDoorFadeMultiplyer + 1 );
                    }
                }
            }
        }

        // Removal happens in a second pass; each silent emitter leaves both lists and is unloaded.
        foreach ( WorldAudio w in deleteWorldAudioList )
        {
            if ( w )
            {
                if ( allWorldAudio.Contains( w ) )
                {
                    allWorldAudio.Remove( w );
                }

                if ( myGameManager.myWorldManager.allPersistAudioList.Contains( w ) )
                {
                    myGameManager.myWorldManager.allPersistAudioList.Remove( w );
                }


                w.Unload();
            }
        }

        // Group level eases toward the talking target while CryptMaster is active and enabled, and
        // toward the world target otherwise.
        if ( !myGameManager.myCryptMaster.isActiveAndEnabled )
        {
            audioMixerGroupTarg = Mathf.Lerp( audioMixerGroupTarg , worldAudioWorldVolume , Time.deltaTime * 2.0f );
        }
        else
        {
            audioMixerGroupTarg = Mathf.Lerp( audioMixerGroupTarg , worldAudioTalkingVolume , Time.deltaTime * 2.0f );
        }

        foreach ( string s in allWorldAudioMixerNames )
        {
            audioMixer.SetFloat( s , audioMixerGroupTarg );
        }

        // Ambient setting to dB: 50 gives a base of -0.5 and a level of -5.5; 100 gives -16, so -6
        // + 16 = 10, clamped to 5; 0 or below forces a base of 80, giving -86, clamped to -80.
        float myAmbientBaseLevel = myGameManager.mySaveManager.ambientVolume * -0.31f + 15;
        if ( myGameManager.mySaveManager.ambientVolume <= 0 )  // mute mix!
        {
            myAmbientBaseLevel = 80;
        }

        float myExpectedAudioSet = -6 - myAmbientBaseLevel;
        audioMixer.SetFloat( "ambient_volume" , Mathf.Clamp(myExpectedAudioSet, -80.0f, 5.0f ));
        audioMixer.SetFloat("effects_Volume", Mathf.Clamp( myExpectedAudioSet , -80.0f , 5.0f ));

        // Eases toward worldAudioActualLevel times the ambient dB level, then writes that less 10,
        // clamped to the range -80 to 5.
        worldAudioActualLevelLerp = Mathf.Lerp(worldAudioActualLevelLerp, worldAudioActualLevel * myExpectedAudioSet, Time.deltaTime * 0.5f );


        float myWorldAudioSettings = Mathf.Clamp(worldAudioActualLevelLerp - 10, -80, 5);
        audioMixer.SetFloat("worldAudioVolume01", Mathf.Clamp(myWorldAudioSettings, -80.0f, 5.0f));
        audioMixer.SetFloat("worldAudioVolume02", Mathf.Clamp(myWorldAudioSettings, -80.0f, 5.0f));
    }

    /// <summary>
    /// Each frame, outside loading: dictation ducking and ear mesh scale, mic input, master and
    /// voice mixer levels, menu music, world audio, then the music and orchestral fades.
    /// </summary>
    void Update()
    {
        if ( isLoadingAudioManager == false )
        {
            // Dictation shrinks master to 0.9 and grows the ear mesh toward 1.3 scale; otherwise
            // the mesh eases back to 0.4.
            if ( myGameManager.mySaveManager.doesUseSpeech )
            {
                if ( myGameManager.mySaveManager.isDictationActive )
                {
                    mainChannelVolMuter = 0.9f;
                }
                else
                {
                    mainChannelVolMuter = 1.0f;
                }

                if ( myGameManager.mySaveManager.isDictationActive )
                {
                    myGameManager.myMenuManager.earSubMesh.transform.localScale =
                    Vector3.Lerp( myGameManager.myMenuManager.earSubMesh.transform.localScale , Vector3.one * 1.3f , Time.deltaTime * 12.0f );
                }
                else
                {
                    myGameManager.myMenuManager.earSubMesh.transform.localScale =
                    Vector3.Lerp( myGameManager.myMenuManager.earSubMesh.transform.localScale , Vector3.one * 0.4f , Time.deltaTime * 6.0f );

                }
            }

            // The mic is polled only while the chatbot is active and a device was found by
            // SetupMic.
            if ( myGameManager.myMiniGameManager.isChatbotActive && micConnected )
            {
                UpdateMic();

            }


            // Eases master toward mainChannelVol times the muter: 1 * 0.9 settles at 0.9, which
            // writes -8 dB.
            mainChannelVolLerp = Mathf.Lerp( mainChannelVolLerp , mainChannelVol * mainChannelVolMuter , Time.deltaTime * 15.0f );
            audioMixer.SetFloat( "master_volume" , -80 + ( mainChannelVolLerp * 80 ) );

            // Voice level eases toward savedPrevVOVolume and is clamped to the range -70 to 20 dB.
            lerpVOVolume = Mathf.Lerp( lerpVOVolume , savedPrevVOVolume , Time.deltaTime * 2.0f );
            audioMixer.SetFloat( "volume" , Mathf.Clamp( lerpVOVolume , -70.0f , 20.0f ) );

            if ( isCheckingForMenuMusic )
            {
                if ( !mainMenuSpeech.isPlaying )
                {
                    myGameManager.myMenuManager.isPlayingMenuMusic = true;
                    isCheckingForMenuMusic = false;
                }
            }

            // In state 1 menu music is always off, overriding the check above.
            if ( myGameManager.MainGameState == 1 ) // gameplay 
            {
                myGameManager.myMenuManager.isPlayingMenuMusic = false;
            }

            WorldAudioVolume();

            // Menu music eases toward myOrchestralBaseVolume and fades out more slowly when off.
            if ( myGameManager.myMenuManager.isPlayingMenuMusic )
            {
                mainMenuSource.volume = Mathf.Lerp( mainMenuSource.volume , 1 * myOrchestralBaseVolume , Time.deltaTime * 1.0f );
            }
            else
            {
                mainMenuSource.volume = Mathf.Lerp( mainMenuSource.volume , 0 , Time.deltaTime * 0.7f );
            }

            for ( int s = 0; s < allMusic.Count; s++ )
            {
                // Anything above the target is first cut straight down to it, so lowering a volume
                // setting takes effect at once while raising it fades.
                if ( allMusic[ s ].volume > ( myVolume * coreVolume ) * myAmbientVolume )
                {
                    allMusic[ s ].volume = ( myVolume * coreVolume ) * myAmbientVolume;
                }

                // The selected track steps by musicLerpSpeed toward the target; both checks run in
                // one frame, so a track near the target can settle one step below it.
                if ( s == currentMusic )
                {
                    if ( allMusic[ s ].volume < ( myVolume * coreVolume ) * myAmbientVolume )
                    {
                        allMusic[ s ].volume += musicLerpSpeed;
                    }

                    if ( allMusic[ s ].volume > ( myVolume * coreVolume ) * myAmbientVolume )
                    {
                        allMusic[ s ].volume -= musicLerpSpeed;
                    }
                }
                else
                {
                    if ( allMusic[ s ].volume > 0.0f )
                    {
                        allMusic[ s ].volume -= musicLerpSpeed;
                    }
                }
            }

            if ( myGameManager )
            {
                if ( myGameManager.myCryptMaster )
                {
                    // A loaded enemy forces the battle slot.
                    if ( myGameManager.currentlyLoadedEnemy )
                    {
                        if ( currentOrchestralMusic != 2 )
                        {
                            currentOrchestralMusic = 2;
                        }
                    }

                    // Speech volume is a percentage, so 100 maps to 1.0 on each voice source.
                    allVOLayers[ 0 ].volume = myGameManager.mySaveManager.speechVolume / 100.0f;
                    laughSource.volume = myGameManager.mySaveManager.speechVolume / 100.0f;
                    talkingSourceActual.volume = myGameManager.mySaveManager.speechVolume / 100.0f;
                    mainMenuSpeech.volume = myGameManager.mySaveManager.speechVolume / 100.0f;



                    // Slot 4 follows its own target unless CryptMaster is activated, when it fades
                    // out at double speed.
                    for ( int s = 0; s < allOrchestralMusic.Count; s++ )
                    {
                        if ( s == 4 )
                        {
                            if ( !myGameManager.myCryptMaster.isCryptMasterActivated )
                            {
                                if ( allOrchestralMusic[ s ].volume < ( myVolume * coreVolume ) * myOrchestralVolume * myOrchestralBaseVolume * overlayTrackVolume )
                                {
                                    allOrchestralMusic[ s ].volume += musicLerpSpeed * 2;
                                }

                                if ( allOrchestralMusic[ s ].volume > ( myVolume * coreVolume ) * myOrchestralVolume * myOrchestralBaseVolume * overlayTrackVolume )
                                {
                                    allOrchestralMusic[ s ].volume -= musicLerpSpeed * 2;

                                }
                            }
                            else
                            {
                                if ( allOrchestralMusic[ s ].volume > 0.0f )
                                {
                                    allOrchestralMusic[ s ].volume -= musicLerpSpeed * 2;
                                }
                            }
                        }
                        else if ( s == currentOrchestralMusic )
                        {
                            // The selected slot's target is scaled by its clip's musicVolume
                            // property, so a property of 0.5 halves it, and fades move at double
                            // speed.
                            float TrackVolume = 1.0f;
                            if(allOrchestralMusic[ s ].clip)
                            {
                                TrackVolume = GetMusicPropertyVolume( allOrchestralMusic[ s ].clip.name );
                            }

                            if ( allOrchestralMusic[ s ].volume < ( myVolume * coreVolume ) * myOrchestralVolume * myOrchestralBaseVolume * TrackVolume )
                            {
                                allOrchestralMusic[ s ].volume += musicLerpSpeed * 2;
                            }

                            if ( allOrchestralMusic[ s ].volume > ( myVolume * coreVolume ) * myOrchestralVolume * myOrchestralBaseVolume * TrackVolume )
                            {
                                allOrchestralMusic[ s ].volume -= musicLerpSpeed * 2;
                            }

                        }
                        else
                        {
                            // Unselected slots fade at single speed, so a crossfade from 1 at
                            // 0.005 takes 100 frames in and 200 frames out.
                            if ( allOrchestralMusic[ s ].volume > 0.0f )
                            {
                                allOrchestralMusic[ s ].volume -= musicLerpSpeed;
                            }
                        }
                    }
                }
            }
        }
    }

    public GameObject audioManagerPrefabRoot;
}
