/*
 * Holds serialized switches and start-level names for release, demo, editor, trailer and control
 * modes. It has no methods, so other components read these fields directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestBot : MonoBehaviour
{
    public List<string> allLanguages = new List<string>();

    [Space(10f)]
    [HideInInspector]
    public bool warpIngame;
    [HideInInspector]
    public bool BlockCryptMaster;
    [HideInInspector]
    public bool blockCryptMasterStartup;
    [HideInInspector]
    public bool blocktutorial;
    [HideInInspector]
    public bool showCredits;

    [Space(10f)]
    [Header("Release Mode")]
    //RELEASE MODE
    public bool releaseMode;
    public bool isInDemoMode;

    public bool showFPS;

    public bool isRecordingClip;

    [Header("Editor")]

    //EDITOR
    public bool showEditor;
    public bool enforceSubtitles;
    public bool hideAudioVisualization;
    public bool doesBlockCombat;
    public bool forceEditorOnLoad;
    public bool blockWallAndFloorPlacement;
    public bool hideMouse;

    [Header("Trailer")]
    public bool useFlyingCamera;
    public bool hideCanvases;
    public bool forceShowCaratOnCanvas;

    [Header("Controls Settings")]
    //CONTROLS
    public bool useRewired;
    public bool useVirtualKeyboard;
    public bool useJoypad;
    public bool useMouse;

    [HideInInspector]
    public bool ps4Joypad;

    public bool f12ResetOnMenu;

    [Header("RELEASE START LEVEL")]
    public string startLevel;

    [Header("EDITOR START LEVEL")]
    public string editorLevel;

    public bool forceLoadAtSavePoint;





}
