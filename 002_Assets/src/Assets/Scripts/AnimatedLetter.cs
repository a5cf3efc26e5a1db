/*
 * Animates one letter of on-screen or world text, choosing each frame its position, scale,
 * rotation and shader tint from whichever mode flags are set: menu, minigame, location, top menu,
 * climbing, world-mounted, spell text, or loot and level-up. A once-per-second SlowLoop picks a
 * fresh random wobble rotation and scale pulse, and for world text it hides the renderer once the
 * mount is more than 64 units from the camera. Show, LerpOut, Explode and Reset move the letter
 * between visible, flying-out and exploded states. UpdateCheckComplete restyles spell letters when
 * the GameManager reports the word as complete, and UpdateTints pushes the eased values into the
 * material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using HighlightingSystem;

public class AnimatedLetter : MonoBehaviour
{
    public GameManager myGameManager;
    /// <summary>
    /// Wobble range in degrees: x and y get ±12, and z gets ±4 because SlowLoop divides it by 3.
    /// </summary>
    float rotationMax = 12;
    private Vector3 targetRot;
    public bool isActiveText;
    public bool isTopText;
    public Renderer myRend;
    public Highlighter myHighlighter;
    public bool isUpdating;
    public Color myTintColor;
    public Color myTargetColor;
    /// <summary>
    /// Overwritten at runtime: Show sets 1.3 plus additionalTextSpacing, and the world-text update
    /// sets 1.2 plus additionalTextSpacing.
    /// </summary>
    public float spacer = 0.075f;
    /// <summary>
    /// Half-width of the random per-axis jitter added through shakerPosLerp; for non-shaker letters
    /// it also sets scrollSpeed, so 0.05 gives 7.5.
    /// </summary>
    public float shaker = 0;
    public Vector3 shakerPos;
    public Vector3 shakerPosLerp;
    public bool isShaker;
    public bool isBeingDragged;
    public float dragFade = 0;
    public float shakerConnected = 0;
    public float scrollSpeed;
    /// <summary>
    /// Target scale that every mode eases toward, after multiplying it by its own factor.
    /// </summary>
    public Vector3 baseScale = Vector3.one;
    public float glowFader;
    public Rigidbody myRigidbody;
    public bool isConfirming;
    public float myCurrX;
    public string storedChar;
    public float completedUpscaler;
    /// <summary>
    /// While true, Update skips layout and only shrinks the letter, at fadeExplodeSpeed.
    /// </summary>
    private bool isExploding;
    public Vector3 additionalRot;
    public GameObject myBacking;
    public bool isPreditive;
    public float additionalTextSpacing;
    /// <summary>
    /// Eased follower of additionalUpscaleEffect, which SlowLoop sets to a random target between 1
    /// and 1.2; it gives world text a slow size pulse.
    /// </summary>
    private float additionalUpscaleEffectLerp;
    public float additionalSpellScaler;
    [Header("World Mount")]
    public bool isWorldText;
    public MapPiece myMapPiece;
    public GameObject worldMountObject;
    public float myCurrWorldX;
    public int myWorldTextLength;
    public float worldLerpSpeed;
    public bool isWorldVisible;
    public Vector3 startPos;
    public Vector3 startRot;
    public bool isLerpingOut;
    public Vector3 posOffset;
    public Vector3 worldShakerPos = new Vector3(0, 0, 0);
    public Vector3 worldShakerRot = new Vector3(0, 0, 0);
    public bool isTopMenu;
    public bool isMenu;
    public bool isMinigame;
    public float menuLerpSpeed;
    public bool hasMined;
    public bool isVisibleDangerWord;
    private float additionalUpscaleEffect;
    [Header("Loot Text")]
    public bool isLootText;
    public bool isLevelUp;
    public bool isLocationText;
    [Header("Loot Text")]
    public bool isWorldWord;
    public string currentWorldWordLetter;
    public WorldWordBacking myWorldWordBacking;
    private float fadeExplodeSpeed;
    public bool isFoodCollectable;
    [Header("Climbing Text")]
    public bool isClimbing;
    public float currClimbingHeight;
    public bool hasClimbingConfirmed;
    public bool isActiveClimbingSelection;

    void Start()
    {
        myHighlighter = GetComponent<Highlighter>();
        // The first call comes after 1 second, then one call every second.
        InvokeRepeating("SlowLoop", 1, 1);
        myRigidbody = gameObject.GetComponent<Rigidbody>();
        glowFader = 0.5f;
        fadeExplodeSpeed = UnityEngine.Random.Range(4f, 8f);
        // Only level-up and danger-word letters keep their backing; climbing letters switch it
        // each frame from hasClimbingConfirmed.
        if (!isLevelUp && !isVisibleDangerWord)
        {
            myBacking.SetActive(false);
        }
    }


    void SlowLoop()
    {
        // A new random target each second; Update eases localRotation toward it plus additionalRot
        // at rate deltaTime, so letters drift instead of snapping.
        targetRot = new Vector3(UnityEngine.Random.Range(-rotationMax, rotationMax), UnityEngine.Random.Range(-rotationMax, rotationMax), UnityEngine.Random.Range(-rotationMax, rotationMax) / 3);
        additionalUpscaleEffect = UnityEngine.Random.Range(1f, 1.2f);
        if (isWorldText)
        {
            CheckUnload();
        }
    }

    public void UpdateCheckComplete(int _currPos, int _totalCount)
    {
        // World-word backings show the letter in upper case.
        if (isWorldWord && myWorldWordBacking)
        {
            myWorldWordBacking.myText.text = currentWorldWordLetter.ToUpper();
        }
        // Only plain spell letters react to completion; loot, level-up, predictive, confirming and
        // world-word letters keep their styling.
        if (!isLootText && !isLevelUp && !isPreditive && !isConfirming && !isWorldWord)
        {
            if (myGameManager.hasCompletedWordDisplay)
            {
                // Complete: the letter is enlarged by 0.3, jittered by 0.05, glows at 2, turns
                // white and uses the confirmed material.
                completedUpscaler = 0.5f;
                shaker = 0.05f;
                baseScale = Vector3.one * (1.3f + additionalSpellScaler);
                glowFader = 2;
                myTargetColor = Color.white;
                myRend.sharedMaterial = myGameManager.myTextManager.confirmedTextMat;
            }
            else
            {
                completedUpscaler = 0;
                shaker = 0;
                baseScale = Vector3.one * (1f + additionalSpellScaler);
                glowFader = 0.5f;
                // This moves only a deltaTime fraction toward dark grey per call, so the colour
                // reaches grey over repeated calls.
                myTargetColor = Color.Lerp(myTargetColor, new Color(0.25f, 0.25f, 0.25f, 1), Time.deltaTime);
                myRend.sharedMaterial = myGameManager.myTextManager.unconfirmedTextMat;
            }
        }
        // World words and climbing letters end on a fixed 0.73 scale that overrides the branch
        // above.
        if (isWorldWord)
        {
            baseScale = Vector3.one * 0.73f;
        }
        if (isClimbing)
        {
            baseScale = Vector3.one * 0.73f;
        }
    }

    void CheckUnload()
    {
        // The renderer's object is shown within 64 units of the camera and hidden beyond that;
        // world words are excluded.
        if (worldMountObject && !isWorldWord)
        {
            float distance = Vector3.Distance(worldMountObject.transform.position, myGameManager.myCameraObj.transform.position);
            if (isActiveText)
            {
                if (distance > 64)
                {
                    myRend.gameObject.SetActive(false);
                }
                else { myRend.gameObject.SetActive(true); }
            }
            else
            {
                if (distance > 64)
                {
                    myRend.gameObject.SetActive(false);
                }
                else { myRend.gameObject.SetActive(true); }
            }
        }
    }

    public void Explode(float _explodeForce)
    {
        StartCoroutine(DelayedExplode(_explodeForce));
    }

    private IEnumerator DelayedExplode(float _explodeForce)
    {
        // Physics takes over: a random impulse in a cube of ±force, with z tripled, and
        // isExploding makes Update shrink the letter instead of laying it out. Reset follows after
        // 2 seconds.
        myRigidbody.isKinematic = false;
        myRigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-_explodeForce, _explodeForce),
        UnityEngine.Random.Range(-_explodeForce, _explodeForce),
        UnityEngine.Random.Range(-_explodeForce, _explodeForce) * 3),
        ForceMode.Impulse);
        isExploding = true;
        yield return new WaitForSeconds(2);
        Reset();
    }

    public void Reset()
    {
        // Unity's bool conversion is false once the component is destroyed, so a Reset that
        // arrives after a coroutine wait does nothing if the letter is gone.
        if (this)
        {
            transform.localPosition = startPos;
            myRigidbody.isKinematic = true;
            isExploding = false;
            isWorldVisible = false;
            // World text farther than 64 units away also stops updating and collapses to zero
            // scale and rotation, ready to be shown again.
            if (Vector3.Distance(myGameManager.myCameraObj.transform.position, transform.position) > 64 && isWorldText)
            {
                isUpdating = false;
                transform.eulerAngles = Vector3.zero;
                transform.localScale = Vector3.zero;
            }
        }
    }


    public void Show()
    {
        if (isWorldText && worldMountObject)
        {
            // The offset runs from the mount, shifted by posOffset, to the camera; top text uses
            // the mount's x and z but sits 2.5 above the camera's height.
            Vector3 transformOffset = myGameManager.myCameraObj.transform.position - (worldMountObject.transform.position + posOffset);
            if (isTopText)
            {
                transformOffset = myGameManager.myCameraObj.transform.position - ((new Vector3(worldMountObject.transform.position.x, myGameManager.myCameraObj.transform.position.y + 2.5f, worldMountObject.transform.position.z) + posOffset));
            }
            Vector3 targetPosition = ((myGameManager.cmCamera.transform.position - transformOffset) * 1.5f); //This is base PRE conform and is in "3D space"
            spacer = 1.3f + additionalTextSpacing;
            // Centers the word along camera-right: with length 5 and spacer 1.3, index 0 gives 0 -
            // 3.25 + 0.65 = -2.6 and index 4 gives 5.2 - 3.25 + 0.65 = 2.6, which is symmetric.
            Vector3 spacerPosition = myGameManager.myCameraObj.transform.right * (myCurrWorldX * spacer - (myWorldTextLength * spacer) / 2 + spacer / 2);
            // The letter starts 10 units above the layout target, and Update's lerp then carries
            // it to the target.
            transform.localPosition = targetPosition + spacerPosition + new Vector3(0, 10, 0);
            transform.localRotation = myGameManager.myCameraObj.transform.rotation;
        }
        // Clears any pending pulse so the letter appears at its base size.
        additionalUpscaleEffect = 1;
        additionalUpscaleEffectLerp = 1;
        isLerpingOut = false;
        isWorldVisible = true;
        isUpdating = true;
    }

    public void LerpOut()
    {
        StartCoroutine(DelayedLerpOut());
    }

    private IEnumerator DelayedLerpOut()
    {
        // For one second Update flies world text toward the mana container; then the letter
        // resets, stops updating and is deactivated.
        isLerpingOut = true;
        yield return new WaitForSeconds(1);
        Reset();
        isUpdating = false;
        gameObject.SetActive(false);
    }


    void Update()
    {
        if (isMenu && myGameManager)
        {
            // The same centering formula as the world layout, around the mount, raised 0.35 and
            // pulled back 0.3 on z, and eased at menuLerpSpeed.
            float menuSpacer = 0.115f + additionalTextSpacing;
            transform.position = Vector3.Lerp(transform.position, (worldMountObject.transform.position + new Vector3(myCurrWorldX * menuSpacer - (myWorldTextLength * (menuSpacer / 2)) + (menuSpacer / 2), 0.35f, -0.3f)), Time.deltaTime * menuLerpSpeed);
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 12);
        }
        if (isMinigame && myGameManager && myGameManager.myTextManager.allMiniGameText.Count > 0)
        {
            float menuSpacer = 0.125f + additionalTextSpacing;
            // Minigame letters center on the total count of minigame text letters instead of
            // myWorldTextLength.
            transform.position = Vector3.Lerp(transform.position, (startPos + new Vector3(myCurrWorldX * menuSpacer - (myGameManager.myTextManager.allMiniGameText.Count * (menuSpacer / 2)) + (menuSpacer / 2), 0, 0)), Time.deltaTime * menuLerpSpeed);
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 12);
        }
        //Location text
        if (isLocationText && myGameManager && myGameManager.myTextManager.allLocationText.Count > 0)
        {
            // Letter spacing is wider, 0.27 against 0.22, when the location header is large.
            float menuSpacer = 0.27f + additionalTextSpacing;
            if (!myGameManager.myTextManager.isLocationHeaderLarge)
            {
                menuSpacer = 0.22f + additionalTextSpacing;
            }
            transform.position = Vector3.Lerp(transform.position, (startPos + new Vector3(myCurrWorldX * menuSpacer - (myGameManager.myTextManager.allLocationText.Count * (menuSpacer / 2)) + (menuSpacer / 2), 0, 0)), Time.deltaTime * menuLerpSpeed);
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 12);
        }
        if (isTopMenu && myGameManager)
        {
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 12);
        }
        if (isClimbing)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 22);
            Vector3 targetMountPosition = worldMountObject.transform.position + posOffset;
            // The letter rises as the climb advances: a climbing height of 10 plus a mini height
            // of 0.5, less this letter's height of 8, places it 2.5 above the mount.
            transform.position = targetMountPosition + new Vector3(0, (myGameManager.myMiniGameManager.currentClimbingHeight + myGameManager.myMiniGameManager.currClimbMiniHeight) - currClimbingHeight, 0);
            transform.rotation = myGameManager.myMiniGameManager.climbingTextMount.transform.rotation * Quaternion.Euler(new Vector3(-15, 0, 0));
            // A letter lerping out shrinks to nothing; otherwise the selected letter turns white
            // at 0.3 scale, and the rest turn black at 0.15.
            if (isLerpingOut)
            {
                baseScale = Vector3.zero;
            }
            else
            {
                if (isActiveClimbingSelection)
                {
                    myTargetColor = Color.Lerp(myTargetColor, Color.white, Time.deltaTime * 15);
                    baseScale = Vector3.one * 0.3f;
                }
                else
                {
                    myTargetColor = Color.Lerp(myTargetColor, Color.black, Time.deltaTime * 15);
                    baseScale = Vector3.one * 0.15f;
                }
            }
            myBacking.SetActive(hasClimbingConfirmed);
            UpdateTints();
        }
        if (isUpdating)
        {
            if (!isExploding)
            {
                // Level-up, loot and danger-word letters stay upright in world space; the others
                // ease toward the random wobble.
                if (isLevelUp || isLootText || isVisibleDangerWord)
                {
                    transform.rotation = Quaternion.Euler(Vector3.zero);
                }
                else
                {
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(targetRot + additionalRot), Time.deltaTime);
                }
                if (!isWorldText)
                {
                    if (isConfirming)
                    {
                        transform.localScale = Vector3.Lerp(transform.localScale, baseScale * 0.07f, Time.deltaTime * 22);
                    }
                    else
                    {
                        // The scale depends on the GameManager's completedUpscaler, not on this
                        // field: 0 gives 0.05 × baseScale and 1 gives 0.0625 × baseScale.
                        transform.localScale = Vector3.Lerp(transform.localScale, baseScale * 0.2f * (myGameManager.completedUpscaler / 4 + 0.25f), Time.deltaTime * 12);
                    }
                }
                else
                {
                    additionalUpscaleEffectLerp = Mathf.Lerp(additionalUpscaleEffectLerp, additionalUpscaleEffect, Time.deltaTime);
                    if (isWorldVisible)
                    {
                        transform.localScale = Vector3.Lerp(transform.localScale, baseScale * 0.8f * additionalUpscaleEffectLerp, Time.deltaTime * 16);
                    }
                    else
                    {
                        // Hidden world text shrinks to zero but keeps updating its position.
                        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 8);
                    }
                }
                if (isWorldText)
                {
                    if (worldMountObject && !isLerpingOut)
                    {
                        float posLerpSpeedMod = 1f;
                        Vector3 transformOffset = myGameManager.myCameraObj.transform.position - (worldMountObject.transform.position + posOffset);
                        if (isTopText)
                        {
                            // The focus point lies 14 units along the camera's forward. While
                            // scrolling displays, top text anchors to it and sits 3.6 lower;
                            // otherwise it is parked 10 above the focus point's height, moves at
                            // half speed and scales to zero.
                            Vector3 scrollerFocusPoint = myGameManager.myCameraObj.transform.position + (myGameManager.myCameraObj.transform.forward * 14);
                            if (myGameManager.myTextManager.isScrollDisplaying)
                            {
                                transformOffset = myGameManager.myCameraObj.transform.position - scrollerFocusPoint + posOffset + new Vector3(0, -3.6f, 0);
                                posLerpSpeedMod = 1;
                            }
                            else
                            {
                                transformOffset = myGameManager.myCameraObj.transform.position - ((new Vector3(worldMountObject.transform.position.x, scrollerFocusPoint.y + 10, worldMountObject.transform.position.z) + posOffset + myGameManager.myTextManager.topTextDisabledOffset));
                                posLerpSpeedMod = 0.5f;
                                baseScale = Vector3.zero;
                            }
                        }
                        if (isWorldWord)
                        {
                            baseScale = Vector3.one * 0.65f;
                        }
                        // Same layout as Show, but with a spacer of 1.2, eased at worldLerpSpeed
                        // and shaken by worldShakerPos and worldShakerRot.
                        Vector3 targetPosition = ((myGameManager.cmCamera.transform.position - transformOffset) * 1.5f); //This is base PRE conform and is in "3D space"
                        spacer = 1.2f + additionalTextSpacing;
                        Vector3 spacerPosition = myGameManager.myCameraObj.transform.right * (myCurrWorldX * spacer - (myWorldTextLength * spacer) / 2 + spacer / 2);
                        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition + spacerPosition + worldShakerPos, Time.deltaTime * worldLerpSpeed * posLerpSpeedMod);
                        transform.localRotation = myGameManager.myCameraObj.transform.rotation * Quaternion.Euler(worldShakerRot);
                    }
                    if (isLerpingOut)
                    {
                        // Flying-out world letters head for a point offset (7, 7, 0) from the mana
                        // container mesh while baseScale decays slowly.
                        transform.position = Vector3.Lerp(transform.position, myGameManager.myManaContainer.meshContainer.transform.position + new Vector3(7, 7, 0), Time.deltaTime * 4);
                        transform.localRotation = myGameManager.myCameraObj.transform.rotation;
                        baseScale = Vector3.Lerp(baseScale, Vector3.zero, Time.deltaTime * 0.1f);
                    }
                }
                else
                {
                    if (!isLevelUp && !isLootText && !isVisibleDangerWord)
                    {
                        if (isPreditive)
                        {
                            if (myGameManager.myTextManager.allAnimatedPredictiveLetters.Count > 0)
                            {
                                // Predictive letters are placed only while predictive letters
                                // exist, but they are centered using the count of
                                // allAnimatedWorldLetters, as spell letters are.
                                transform.position = myGameManager.spellTextContainer.transform.position + new Vector3(myCurrX * spacer - (myGameManager.myTextManager.allAnimatedWorldLetters.Count * spacer) / 2 + spacer / 2, 0, 0) + shakerPosLerp;
                            }
                        }
                        else
                        {
                            if (myGameManager.myTextManager.allAnimatedWorldLetters.Count > 0)
                            {
                                transform.position = myGameManager.spellTextContainer.transform.position + new Vector3(myCurrX * spacer - (myGameManager.myTextManager.allAnimatedWorldLetters.Count * spacer) / 2 + spacer / 2, 0, 0) + shakerPosLerp;
                            }
                        }
                    }
                }

                if (isLevelUp && isLerpingOut)
                {
                    baseScale = Vector3.Lerp(baseScale, Vector3.zero, Time.deltaTime * 12);
                }
                if (myRend != null)
                {
                    if (isWorldText)
                    {
                        // World text is held at full fade, white and glow 0.7 at fast rates, so it
                        // stays bright.
                        dragFade = Mathf.Lerp(dragFade, 1f, Time.deltaTime * 125);
                        myTargetColor = Color.Lerp(myTargetColor, Color.white, Time.deltaTime * 15);
                        glowFader = Mathf.Lerp(glowFader, 0.7f, Time.deltaTime * 15);
                    }
                    else
                    {
                        if (isShaker)
                        {
                            // Shaker letters fade in quickly while dragged, and they fade out
                            // slowly and dim to grey once released.
                            if (isBeingDragged)
                            {
                                dragFade = Mathf.Lerp(dragFade, 1, Time.deltaTime * 16);
                            }
                            else
                            {
                                dragFade = Mathf.Lerp(dragFade, 0, Time.deltaTime * 4);
                                myTargetColor = Color.Lerp(myTargetColor, new Color(0.25f, 0.25f, 0.25f, 1), Time.deltaTime);
                            }
                            // shakerConnected counts down at 5 per second; while it is positive
                            // the letter is forced bright, so a value of 1 keeps it lit for about
                            // 0.2 seconds.
                            if (shakerConnected > 0)
                            {
                                shakerConnected -= 5 * Time.deltaTime;
                                dragFade = Mathf.Lerp(dragFade, 1f, Time.deltaTime * 125);
                                myTargetColor = Color.Lerp(myTargetColor, Color.white, Time.deltaTime * 15);
                                glowFader = Mathf.Lerp(glowFader, 0.7f, Time.deltaTime * 15);
                            }
                            else
                            {
                                glowFader = Mathf.Lerp(glowFader, 0, Time.deltaTime * 15);
                            }
                            scrollSpeed = 5;
                        }
                        else
                        {
                            myTargetColor = Color.Lerp(myTargetColor, new Color(0.25f, 0.25f, 0.25f, 1), Time.deltaTime);
                            dragFade = Mathf.Lerp(dragFade, 1, Time.deltaTime * 16);
                            // Non-shaker letters scroll at a rate set by their jitter, and their
                            // fader ends at 0.5.
                            scrollSpeed = shaker * 150;
                            dragFade = 0.5f;
                        }
                    }
                    UpdateTints();
                }
                // A fresh random jitter each frame, smoothed at rate 2 so the shake looks soft
                // rather than noisy.
                shakerPos = new Vector3(UnityEngine.Random.Range(-shaker, shaker), UnityEngine.Random.Range(-shaker, shaker), UnityEngine.Random.Range(-shaker, shaker));
                shakerPosLerp = Vector3.Lerp(shakerPosLerp, shakerPos, Time.deltaTime * 2);
            }
            else
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * fadeExplodeSpeed);
            }
        }
        else if (!isMenu && !isClimbing && !isTopMenu && !isMinigame)
        {
            transform.localScale = Vector3.zero;
        }
    }

    private void UpdateTints()
    {
        // The tint follows myTargetColor at rate 5. Writing through Renderer.material gives each
        // letter its own material instance, so tints do not spread to other letters.
        myTintColor = Color.Lerp(myTintColor, myTargetColor, Time.deltaTime * 5);
        myRend.material.SetColor("_TintColor", myTintColor);
        myRend.material.SetFloat("_ScrollSpeed", scrollSpeed);
        myRend.material.SetFloat("_GlowFader", glowFader);
        myRend.material.SetFloat("_Fader", dragFade);
    }
}
