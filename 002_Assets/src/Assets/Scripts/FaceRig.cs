/*
 * Animates procedural hair sway for a rig. When doesHaveHair is set, Start builds three lists
 * parallel to HairBones. A repeating timer then re-randomizes each bone's look offset every
 * hairUpdateSpeed seconds, while Update eases every bone toward its current target each frame. The
 * offset list and the starting-rotation list are indexed by the same counter as HairBones, so
 * SetupHair must have filled them before UpdateHair runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class FaceRig : MonoBehaviour
{
    [Header("Main")]
    public string rigName;

    public string voiceProfile;
    public string myMusicName;
    public string introPool;
    public string outroPool;

    [Header("Background Art")]
    public Texture optionalBackdropTexture;
    public Vector2 backgroundTiling;
    public Vector2 backgroundScrollSpeed;

    [Header("Variables")]

    public bool doesPlayDisgustSounds;
    public bool usesCMUmmmInterupt;

    public float headTiltMulti;
    public float headTiltVerticalMulti;
    public float excentricMulti;
    public float skittishEyesMulti;
    public float lipFlapLerpSpeed;
    public float mouthAnimationMulti;

    public bool displayBGEffects;

    public float typeInputOffset;

    public Vector3 spawnOffset;

    public Vector3 baseHeadRot;

    public float backgroundOpacity;

    public HighlightingSystem.Highlighter myHalo;
    public Renderer haloRend;

    public bool isCharacter;

    public List<GameObject> allRigBones = new List<GameObject>();
    public List<GameObject> allEyeBones= new List<GameObject>();
    public List<GameObject> HairBones = new List<GameObject>();
    [Header("Hair")]
    public bool doesHaveHair;
    [HideInInspector]
    public List<Vector3> hairLookTargs = new List<Vector3>();
    public Vector3 hairOffsetPos;
    public float hairRandomRange;
    public float windStrength = 1f;
    [HideInInspector]
    public List<Quaternion> hairRotTargs = new List<Quaternion>();
    public float hairLerpSpeed;
    public float hairUpdateSpeed = 1f;

    [Header("Materials")]
    public SkinnedMeshRenderer mainFaceRend;
    public List<SkinnedMeshRenderer> allSkinnedRends = new List<SkinnedMeshRenderer>();
    public List<Renderer> allRends = new List<Renderer>();
    public List<Renderer> allRendsEyes = new List<Renderer>();
    public List<ParticleSystem> spitEffect = new List<ParticleSystem>();
    public List<ParticleSystem> additionalEffects = new List<ParticleSystem>();
    public List<Tumbler> allTumblers = new List<Tumbler>();
    public Animator myAnimator;

    [Header("Shhh Vars")]
    public bool doesSupportShhh;
    public string allShhhListPool;

    [Header("Non-Character")]
    public GameObject baseObject;
    public Vector3 objectRotOffset;
    public bool doesSupportTumbling;

    public List<Vector3> hairLookTargsOffsets = new List<Vector3>();


    // Start is called before the first frame update
    void Start()
    {
        if (doesHaveHair)
        {
            SetupHair();
        }

        // The first SlowLoop call waits one hairUpdateSpeed interval, so until then the hair aims
        // at the initial offsets built by SetupHair.
        InvokeRepeating("SlowLoop", this.hairUpdateSpeed, this.hairUpdateSpeed);
    }

    void SlowLoop()
    {
        if (doesHaveHair)
        {
            for (int i = 0; i < hairLookTargsOffsets.Count; i++)
            {
                // Each axis gets a random value in plus or minus hairRandomRange, with 25 added to
                // Y, and then hairOffsetPos is added; with range 1 and a zero offset, X and Z fall
                // in -1..1 and Y in 24..26.
                Vector3 furtherTarg = new Vector3(UnityEngine.Random.Range(-this.hairRandomRange, this.hairRandomRange), (UnityEngine.Random.Range(-this.hairRandomRange, this.hairRandomRange)) + 25f, UnityEngine.Random.Range(-this.hairRandomRange, this.hairRandomRange)) + hairOffsetPos;
                this.hairLookTargsOffsets[i] = furtherTarg;
            }
        }
    }

    public void UpdateHair()
    {
        int c = 0;
        foreach (GameObject hairBone in this.HairBones)
        {
            // The sum of the offset and the bone position is used as a direction, and multiplying
            // by the bone's starting rotation keeps its rest orientation relative to that
            // direction.
            Quaternion rigTargetRotation = Quaternion.LookRotation(this.hairLookTargsOffsets[c] + hairBone.transform.position) * this.hairRotTargs[c];
            // A lerp factor of deltaTime times hairLerpSpeed means larger speeds settle faster; a
            // speed of zero leaves the bone still.
            hairBone.transform.rotation = Quaternion.Lerp(hairBone.transform.rotation, rigTargetRotation, Time.deltaTime * this.hairLerpSpeed); ;
            c++;
        }
    }

    void SetupHair()
    {
        foreach (GameObject hairBone in this.HairBones)
        {
            // Each target starts two units above the bone, and hairRotTargs keeps the pose the
            // bone had at Start.
            this.hairLookTargs.Add(hairBone.transform.position + new Vector3(0f, 2f, 0f));
            this.hairLookTargsOffsets.Add(hairBone.transform.position + new Vector3(0f, 2f, 0f));
            this.hairRotTargs.Add(hairBone.transform.rotation);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.doesHaveHair)
        {
            this.UpdateHair();
        }
    }
}
