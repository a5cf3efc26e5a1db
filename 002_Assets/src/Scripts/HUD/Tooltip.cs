/*
 * Runs a set of tutorial tooltips that slide in from the left, of which at most one, indexed by
 * currentTooltip, can show at a time. SetTooltipState selects a tooltip by name, HideAll and
 * ClearAll deselect, and a once-per-second loop counts down self-expiring tooltips and deselects
 * them. Each frame Update decides visibility from the save manager's tutorial toggles, combat, the
 * crypt master flag and a per-tooltip delay. It also swaps keyboard and joypad hints, steps
 * flipbook text, eases containers toward their shown or hidden positions and deactivates
 * containers resting near the hidden spot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;


public class Tooltip : MonoBehaviour
{
    /// <summary>
    /// Index into allToolTips of the tooltip allowed to show; -1 means none.
    /// </summary>
    public int currentTooltip;
    /// <summary>
    /// Horizontal distance to the left of startPos at which a hidden container rests.
    /// </summary>
    public float tooltipOffset;
    public Vector3 lookRotOffset;
    public bool canRotate;
    public GameManager myGameManager;
    public Quaternion baseRot;

    [System.Serializable]
    public class SubToolTip
    {
        public string toolTipName;
        public GameObject tooltipContainer;
        public bool isLowPriority;
        public Vector2 startPos;
        public bool isActive;
        public bool isControlTooltip;
        public bool hasCompleted;
        public bool blockMovement;
        public bool blockInCombat;
        public bool IgnoreCryptMaster;
        /// <summary>
        /// Seconds the selected tooltip waits before showing; counted down only while it is current
        /// and not blocked by crypt master or combat.
        /// </summary>
        public float blockTime;
        public bool hasBeenSet;
        public bool doesKill;
        /// <summary>
        /// For doesKill tooltips, drops by one per SlowLoop tick, which is once per second, while
        /// the tooltip is active.
        /// </summary>
        public int killTime;
        public int baseKillTime;
        public bool customSpeechBlock;
        public string customSpeechBlockType;
        public float flipbookTime;
        public float flipbookAddSpeed;
        /// <summary>
        /// Number of flipbook entries currently revealed, cycling from 0 up to the entry count.
        /// </summary>
        public int currFlipbook;

        public List<MiniJoypad> allMiniJoys = new List<MiniJoypad>();
        public List<TextMeshProUGUI> allFlipBookObjects = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> allTranslateableText = new List<TextMeshProUGUI>();

        public List<GameObject> keyboardOnlyControls = new List<GameObject>();  //will disable when on joypad
        public List<GameObject> joypadOnlyControls = new List<GameObject>();  //will disable when on keyboard

        public List<TextMeshProUGUI> characterDyanmicText = new List<TextMeshProUGUI>();
    }

    public List<SubToolTip> allToolTips = new List<SubToolTip>();




    // Start is called before the first frame update
    void Start()
    {
        foreach(SubToolTip tool in allToolTips)
        {
            // The designer-placed local position becomes the shown position, and the container
            // starts at the hidden one, tooltipOffset to its left.
            tool.startPos = tool.tooltipContainer.transform.localPosition;
            tool.tooltipContainer.gameObject.SetActive(true);
            tool.tooltipContainer.transform.localPosition = tool.startPos + new Vector2(-tooltipOffset, 0);

            // Keeps the inspector killTime so SetTooltipState and HideAll can refill it.
            tool.baseKillTime = tool.killTime;

            foreach(TextMeshProUGUI txt in tool.allTranslateableText)
            {
                // The inspector text serves as the lookup key in the "tooltip" category and is
                // overwritten with the result; the key itself is not kept.
                txt.text = myGameManager.mySaveManager.ReturnLookup("tooltip", txt.text);
            }

            foreach(TextMeshProUGUI txt2 in tool.allFlipBookObjects)
            {
                txt2.text = myGameManager.mySaveManager.ReturnLookup("tooltip", txt2.text);
            }
        }

        InvokeRepeating("SlowLoop", 1f, 1f);
    }

    public void HideSpecificTooltip(string _targname)
    {
        // Reads and hides through the game manager's tooltip instance; the name test ignores case,
        // and nothing happens when no tooltip is current.
        if (myGameManager.myToolTip.currentTooltip >= 0 && myGameManager.myToolTip.allToolTips[myGameManager.myToolTip.currentTooltip].toolTipName.ToLower() == _targname.ToLower())
        {
            myGameManager.myToolTip.HideAll(true);
        }
    }

    void SlowLoop()
    {
        int ind = 0;
        foreach(SubToolTip tool in allToolTips)
        {
            if (tool.doesKill && tool.isActive)
            {
                tool.killTime -= 1;


                // Expiry needs the count below zero: killTime 3 ticks to 2, 1, 0, -1 and hides on
                // the fourth second. Clearing currentTooltip matters because Update recomputes
                // isActive from it each frame.
                if (tool.killTime < 0)
                {
                    if (currentTooltip == ind)
                    {
                        currentTooltip = -1;
                    }
                    tool.isActive = false;
                }
            }
            ind += 1;
        }
    }

    public void SetTooltipState(string _stateName)
    {
        int tempInd = 0;
        // Selects the first tooltip whose name matches, ignoring case; with no match
        // currentTooltip is left as it was. Expiring tooltips also get their countdown refilled.
        foreach (Tooltip.SubToolTip tool in myGameManager.myToolTip.allToolTips)
        {
            if (tool.toolTipName.ToLower() == _stateName.ToLower())
            {
                myGameManager.myToolTip.currentTooltip = tempInd;

                if (tool.doesKill)
                {
                    tool.killTime = tool.baseKillTime;
                    return;
                }
                else
                {
                    break;
                }

            }
            
            tempInd += 1;
        }
    }

    public void HideAll(bool isHiding)
    {
        foreach (SubToolTip tool in allToolTips)
        {
            // Only tooltips with time left are refilled; expired ones keep their spent count.
            if (tool.killTime > 0)
            {
                tool.killTime = tool.baseKillTime;
            }
        }

        currentTooltip = -1;
    }

    void Update()
    {
        int ind = 0;

        if (canRotate)
        {
            Vector3 targetDirection = myGameManager.myCameraObj.transform.position - transform.position;
            targetDirection.Normalize();

            if (targetDirection != Vector3.zero)
            {
                Vector3 forward = Vector3.up;
                Quaternion lookrot = Quaternion.LookRotation(targetDirection);
                // The target kept for the lerp is the current x and y angles with zero z, so the
                // easing removes roll only.
                baseRot = lookrot * Quaternion.Euler(lookRotOffset);
                baseRot = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0);

                transform.rotation = Quaternion.Lerp(transform.rotation, baseRot, Time.deltaTime * 15f);
            }
        }



        foreach (SubToolTip tool in allToolTips)
        {
            // && binds before ||: a control tooltip is suppressed when control tutorials are off,
            // any other when general tutorials are off; suppressed ones slide to the hidden spot.
            if (tool.isControlTooltip && !myGameManager.mySaveManager.tutorialControlOn || !tool.isControlTooltip && !myGameManager.mySaveManager.tutorialOn)
            {
                if (myGameManager)
                {
                    tool.isActive = false;

                    tool.tooltipContainer.transform.localPosition = Vector2.Lerp(tool.tooltipContainer.transform.localPosition, tool.startPos + new Vector2(-tooltipOffset, 0), Time.deltaTime * 6f);
                }
            }
            else
            {

                if (myGameManager)
                {
                    // Keyboard hints show only when the test bot is not using a joypad, joypad
                    // hints only when it is.
                    if (tool.keyboardOnlyControls.Count > 0)
                    {
                        foreach(GameObject mini in tool.keyboardOnlyControls)
                        {
                            mini.SetActive(!myGameManager.myTestBot.useJoypad);
                        }
                    }

                    if (tool.joypadOnlyControls.Count > 0)
                    {
                        foreach (GameObject minij in tool.joypadOnlyControls)
                        {
                            minij.SetActive(myGameManager.myTestBot.useJoypad);
                        }
                    }
                }

                if (tool.characterDyanmicText.Count > 0)
                {
                    if (myGameManager.isLevelingUp)
                    {
                        foreach (TextMeshProUGUI txt in tool.characterDyanmicText)
                        {
                            // During level-up the text becomes the uppercased base loot name, a
                            // plus sign and the loot name.
                            txt.text = myGameManager.myTextManager.savedCurrLootNameBase.ToUpper() + "+" + myGameManager.myTextManager.savedCurrLootName;
                        }
                    }
                    
                }

                if (tool.allFlipBookObjects.Count > 0)
                {
                    // flipbookTime gains flipbookAddSpeed per second, and each time it passes 1
                    // the step advances. With three entries, currFlipbook runs 0, 1, 2, 3, then
                    // back to 0.
                    if (tool.flipbookTime > 1)
                    {
                        tool.flipbookTime = 0f;
                        if (tool.currFlipbook < tool.allFlipBookObjects.Count)
                        {
                            tool.currFlipbook += 1;
                        }
                        else
                        {
                            tool.currFlipbook = 0;
                        }
                    }
                    else
                    {
                        tool.flipbookTime += tool.flipbookAddSpeed * Time.deltaTime;
                    }
                    

                    int tempInd2 = 0;
                    foreach(TextMeshProUGUI txt in tool.allFlipBookObjects)
                    {
                        // Entries below currFlipbook fade to opaque white and the rest fade out
                        // faster, so at 3 of 3 all show and at 0 none do.
                        if (tempInd2 < tool.currFlipbook)
                        {
                            txt.color = Color.Lerp(txt.color, new Color(1, 1, 1, 1), Time.deltaTime * 2f);
                        }
                        else
                        {
                            txt.color = Color.Lerp(txt.color, new Color(1, 1, 1, 0), Time.deltaTime * 4f);
                        }
                        tempInd2 += 1;
                    }
                }

                if (ind == currentTooltip && !tool.hasCompleted)
                {
                    if (myGameManager != null)
                    {
                        // Checks run in order: crypt master (unless ignored), then combat for
                        // blockInCombat tooltips, then the blockTime delay; the first that applies
                        // keeps the tooltip hidden.
                        if (myGameManager.myCryptMaster.isCryptMasterActivated && !tool.IgnoreCryptMaster)
                        {
                            tool.isActive = false;
                        }
                        else if (myGameManager.currentlyLoadedEnemy && tool.blockInCombat)
                        {
                            tool.isActive = false;
                        }
                        else if (tool.blockTime < 0f)
                        {
                            tool.isActive = true;
                            tool.hasBeenSet = true;
                        }
                        else
                        {
                            tool.blockTime -= 1f * Time.deltaTime;
                            tool.isActive = false;
                        }
                    }
                }
                else
                {
                    tool.isActive = false;
                }

                // blockMovement tooltips are not eased here; others slide in at rate 8 and out
                // faster at rate 12.
                if (!tool.blockMovement)
                {
                    if (tool.isActive)
                    {
                        tool.tooltipContainer.transform.localPosition = Vector2.Lerp(tool.tooltipContainer.transform.localPosition, tool.startPos, Time.deltaTime * 8f);
                    }
                    else
                    {
                        tool.tooltipContainer.transform.localPosition = Vector2.Lerp(tool.tooltipContainer.transform.localPosition, tool.startPos + new Vector2(-tooltipOffset, 0), Time.deltaTime * 12f);
                    }
                    
                }

                

            }

            // Containers within 15 units of the hidden position are deactivated, so a slid-out
            // tooltip stops drawing and one starting to slide in reappears once it clears that
            // margin.
            if (Vector3.Distance(tool.startPos + new Vector2(-tooltipOffset, 0), tool.tooltipContainer.transform.localPosition) < 15f)
            {
                tool.tooltipContainer.gameObject.SetActive(false);
            }
            else
            {
                tool.tooltipContainer.gameObject.SetActive(true);
            }
            
            ind += 1;
        }
    }

    public void ClearAll()
    {
        // Unlike HideAll, leaves every kill countdown untouched.
        currentTooltip = -1;
    }


}
