/*
 * Drives a single letter shown on screen in one of two modes. In loot mode it grows or shrinks,
 * picks offset and speed values from the item type's parity, and fades its text between white and
 * black for highlighting. Otherwise it flies toward a target SpellLetter, shrinks on arrival and
 * plays a collect sound once. When small enough it disables itself and marks matching letters in
 * the target HUD's first spell container as revealed.
 */
using UnityEngine;
using Rewired;
using TMPro;
using HighlightingSystem;

public class CollectedLetter : MonoBehaviour
{
    public GameManager myGameManager;
    public CharacterHUD myTargetHUD;
    public TextMeshProUGUI myText;
    public SpellLetter myTargSpellLetter;

    public bool isTracking;
    public bool cannotTrack;

    public GameObject myBacking;
    public bool isFadingIn;
    public bool isFadingOut;

    public bool isHoveringOnScreen;

    private bool hasPlayedFadeClip;

    public bool isActive;

    public char myLetter;

    public float yHeight;

    public bool isLoot;
    public bool isShrinkingLoot;

    public int lootItemType;

    public float loopSpeedAdder;
    public float lootOffsetter;

    public string storedChar;

    public float lootYPosAdder;

    public bool isLootHighlighting;

    void Update()
    {
        // Loot letters never take the tracking path below, whatever isTracking holds.
        if(isLoot == true)
        {
            if(isShrinkingLoot == true)
            {
                // Shrinks toward a tiny non-zero scale, so the object stays active but hardly
                // visible.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * 0.00001f, Time.deltaTime * 12f);
            }
            else
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, Time.deltaTime * 12f);
            }

            // Even types get offset 0 and speed 2, odd ones 5 and 5; for example lootItemType 3 is
            // odd and gives 5 and 5.
            if(lootItemType % 2 == 0)
            {
                lootOffsetter = 0f;
                loopSpeedAdder = 2f;
            }
            else
            {
                lootOffsetter = 5f;
                loopSpeedAdder = 5f;
            }

            if(isLootHighlighting == true)
            {
                myText.color = Color.Lerp(myText.color, Color.white, Time.deltaTime * 12f);
            }
            else
            {
                myText.color = Color.Lerp(myText.color, Color.black, Time.deltaTime * 9f);
            }
        }
        else
        {
            if (isActive == true && cannotTrack == true)
            {
                // An active letter that can't track drifts up toward y = 1000, off screen.
                transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, 1000f, transform.position.z), Time.deltaTime * 4f);
            }

            if (isFadingOut == true)
            {
                // The target is zero, so the letter shrinks toward nothing.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero * 0.0001f, Time.deltaTime * 8f);
                myText.color = Color.Lerp(myText.color, Color.black, Time.deltaTime * 4f);
            }

            if (isFadingIn == true)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, Time.deltaTime * 7f);
                myText.color = Color.Lerp(myText.color, Color.black, Time.deltaTime * 4f);
            }

            if (isTracking == true && isActive == true)
            {
                myText.color = Color.Lerp(myText.color, Color.black, Time.deltaTime * 4f);
                if (myTargSpellLetter != null)
                {
                    // Distance uses x and y only, so the -5 z offset on the target below doesn't
                    // stop the letter from arriving.
                    if (Vector2.Distance(transform.position, myTargSpellLetter.myText.transform.position) > 0.1f)
                    {
                        // Eases 3 × deltaTime of the gap per frame, about 5% at 60 fps, and sits 5
                        // units in front of the target on z.
                        transform.position = Vector3.Lerp(transform.position, myTargSpellLetter.myText.transform.position + new Vector3(0, 0, -5f), Time.deltaTime * 3f);

                    }
                    else
                    {
                        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 8f);

                        // The flag keeps the sound to one play. It stays unset if no GameManager
                        // is assigned, so the check repeats each frame until one is.
                        if (hasPlayedFadeClip == false)
                        {
                            if (myGameManager)
                            {
                                myGameManager.myAudioManager.PlayGenericAudio("lettercollect01");
                                hasPlayedFadeClip = true;
                            }

                        }

                        // With the lerp at 8 × deltaTime, scale falls below 0.1 after about 0.3 s
                        // at 60 fps. Deactivating the object stops Update from running again.
                        if (transform.localScale.x < 0.1f)
                        {
                            isActive = false;
                            gameObject.SetActive(false);

                            // Needs myTargetHUD set, with at least one spell container. Every
                            // letter whose base text equals this char is revealed, so a repeated
                            // letter reveals all its copies.
                            foreach (SpellLetter sl in myTargetHUD.allSpellContainers[0].allSpellLetters)
                            {
                                if (sl.myBaseText == myLetter.ToString())
                                {
                                    sl.hasRevealed = true;
                                    sl.UpdateVisuals();
                                }
                            }

                        }
                    }
                }
            }
        }
    }
}
