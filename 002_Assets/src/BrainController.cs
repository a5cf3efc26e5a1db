/*
 * Drives the full-screen skill grid for one character at a time. CreateDisplay builds a totalX by
 * totalY grid of BrainNode prefabs. ProcessSpellCreationWindow gathers one character's spell
 * names, texts and levels from SpellManager and passes them to OpenBrain, which fills the grid in
 * row order and starts OpenScroll. Update moves the cursor (xPos, yPos) by arrow key or raycast
 * click through CheckNewPos, which checks the cell and calls UpdateColors to restyle every node
 * and the header text. CloseBrain hides the grid and stores the cursor back on the character's
 * HUD, and blockClose keeps an open and a close from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;

public class BrainController : MonoBehaviour
{
	public GameManager myGameManager;
	public int xPos;
	public int yPos;
	/// <summary>
	/// Character ID whose spells are shown; CheckJoypadLeftRight cycles it through 0 to 3, and
	/// DelayedCloseBrain matches it against each HUD's myID to store the cursor.
	/// </summary>
	public int currentCharacter;
	/// <summary>
	/// Set while an open or close coroutine runs; OpenBrain, CloseBrain and the joypad character
	/// switch do nothing until that coroutine clears it.
	/// </summary>
	public bool blockClose;
	public Vector3 spacing;
	public bool isActive;
	public GameObject subContainer;
	public Vector2 subContainerStartPos;
	public Vector2 prevOpenPos;
	/// <summary>
	/// World position of the selected box's name text, refreshed by GetDescription on each active
	/// frame.
	/// </summary>
	public Vector3 lerpTarg;
	public bool isScrollActive;
	public TextMeshProUGUI myFlavorText;
	public TextMeshProUGUI myDescriptionText;
	public Vector3 descriptionContainerStartPos;
	public int totalX;
	public int totalY;
	public GameObject nodeContainer;
	public Vector3 selectOffset;
	public Vector3 basePos;
	public Vector3 nodeOffset;  
	public Vector3 selectedMulti;
	public float xOffset;
	public float spellTextScaler;
	/// <summary>
	/// Character ID from the last ProcessSpellCreationWindow call; a different ID forces the window
	/// open.
	/// </summary>
	public int currentCharOpenID;

	public List<GameObject> allBrainStartNodes = new List<GameObject>();
	/// <summary>
	/// Filled in row-major order by CreateDisplay, so a box's list index equals y * totalX + x and
	/// matches the ID given to its RaycastMouse.
	/// </summary>
	public List<SpellBox> allSpellBoxes = new List<SpellBox>();
	public List<GameObject> nodePrefab = new List<GameObject>();
	public List<Material> nodeMaterials = new List<Material>();
	public List<float> miniDescOffset = new List<float>();
	public List<float> miniOffset = new List<float>();
	public List<float> miniWorldOffset = new List<float>();

	[Header("Mini Brain")]
	public GameObject miniBrainWorldContainer;
	public GameObject miniBrainNodeConnector;
	public Vector3 miniBrainBasePos;
	public Vector3 miniBrainBottomPos;

	public GameObject miniBrainTextMount;

	public int charID;
	public float discoveredFade;
	
	/// <summary>
	/// Data for one cell: its grid coordinates, references to the node's text objects, and the
	/// texts OpenBrain loads for the current character. isActive is false for cells past the
	/// character's spell count, and CheckNewPos refuses to move onto those cells.
	/// </summary>
	[System.Serializable]
	public class SpellBox
	{
		public BrainNode myBrainNode;
		public int xPos;
		public int yPos;
		public TextMeshPro myText;
		public TextMeshPro myLevelText;
		public GameObject myLevelBacking;
		public string description;
		public string flavor;
		public bool isSelected;
		public GameObject myPrev;
		public bool isActive;
	}

  	/// <summary>
  	/// UpdateColors and GetDescription run before any boxes exist, so they change nothing here.
  	/// CreateDisplay then builds the grid at zero scale, and the delayed CloseBrain call disables
  	/// the nodes afterwards.
  	/// </summary>
  	private void Start()
  	{
  		xPos = 0;
		yPos = 0;
		UpdateColors();
		GetDescription();
		CreateDisplay();

		Invoke("CloseBrain", 2f);
	}

	/// <summary>
	/// Rows are laid out downward: with spacing (2, 3, z), the cell x=1, y=2 sits at (2, -6, z),
	/// and with totalX 4 it gets ID 9.
	/// </summary>
	public void CreateDisplay()
	{
		allSpellBoxes.Clear();

		int ID = 0;
		for (int y = 0; y < totalY; y ++)
		{
			for (int x = 0; x < totalX; x++)
			{
				GameObject inst = GameObject.Instantiate(nodePrefab[0].gameObject);
				inst.transform.parent = nodeContainer.transform;
				inst.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
				inst.transform.position = new Vector3(x*spacing.x, (y*(-spacing.y)), spacing.z);

				RaycastMouse myRayCast = inst.GetComponent<RaycastMouse>();
				if (myRayCast)
				{
					// The ID is the box's index in allSpellBoxes; Update passes that same index to
					// CheckRaycastClick to map a click to a cell.
					myRayCast.raycastAdditionalVar = ID.ToString();
				}

				SpellBox myBox = new SpellBox();

				BrainNode myScript = inst.GetComponent<BrainNode>();
				myScript.myBrainController = this;
				// Keeps the prefab scale as the size BrainNode grows back to while active, then
				// starts the node at zero so it scales in.
				myScript.startScale = myScript.transform.localScale;
				myScript.transform.localScale = Vector3.zero;

				myBox.myBrainNode = myScript;

				myBox.xPos = x;
				myBox.yPos = y;
				myBox.myText = myScript.mySkillNameText;
				myBox.myLevelBacking = myScript.myLevelBacking;
				myBox.myLevelText = myScript.myLevelText;

				ID++;
				allSpellBoxes.Add(myBox);
			}
		}
	}

  	/// <summary>
  	/// Calls AttemptSkillClose(true) on every character HUD; OpenBrain calls this after filling the
  	/// grid.
  	/// </summary>
  	public void QuickCloseMiniBrain()
  	{
		foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
		{
			currentChar.AttemptSkillClose(true);
		}
	}

  	/// <summary>
  	/// All four lists are read by the same index, so _description, _levelup and _flavor need at
  	/// least _loadableNodes.Count entries. The cursor is restored from the HUD's brainX and brainY,
  	/// which DelayedCloseBrain saved the last time the grid closed.
  	/// </summary>
  	public void OpenBrain(List<string> _loadableNodes, List<string> _description, List<string> _levelup, List<string> _flavor, CharacterHUD _char)
  	{
  		if (blockClose == false)
  		{
			blockClose = true;
			isActive = true;

			xPos = _char.brainX;
			yPos = _char.brainY;

			myGameManager.myToolTip.HideSpecificTooltip("firstAbility");

			foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
			{
				currentChar.isBigBrainVisible = false;
				currentChar.newSpellFader = 0f;
			}

			int count = 0;

			currentCharacter = _char.myID;
			prevOpenPos = _char.littleBrain.transform.position;

			// The first pass resets every box to an unknown "???" state, so no text from the
			// previous character remains.
			foreach (SpellBox myBox in allSpellBoxes)
			{
				myBox.myBrainNode.gameObject.SetActive(true);
				myBox.myText.gameObject.SetActive(true);

				myBox.myBrainNode.transform.localScale = Vector3.one;
				myBox.myText.text = "???";
				myBox.description = "???";
				myBox.flavor = "";

				myBox.myBrainNode.hasRevealed = false;
				myBox.myLevelBacking.gameObject.SetActive(true);
				myBox.myLevelText.gameObject.SetActive(true);
			}

			foreach (SpellBox myBox in allSpellBoxes)
			{
				// Boxes are filled in list order, so the character's spells take the first cells
				// row by row; the remaining cells are marked inactive and hidden.
				if (count < _loadableNodes.Count)
				{
					myBox.myBrainNode.gameObject.SetActive(true);
					myBox.myText.text = _loadableNodes[count].ToUpper();
					myBox.description = _description[count].ToUpper();
					myBox.flavor = _flavor[count].ToUpper();
					myBox.isActive = true;
					myBox.myText.gameObject.transform.localScale = Vector3.one*spellTextScaler;

					myBox.myLevelText.text = _levelup[count] + "";

					//check for skill block
					string rawSkillName = myGameManager.mySpellManager.ReturnRawSkillName(_loadableNodes[count], true);
					int myCurLevel = myGameManager.mySpellManager.ReturnSkillLevel(rawSkillName); 

					// The lock shows only when all four conditions hold: the skill is a level
					// break, its name is known, the box index is at least the current spell count
					// minus one, and the party skill level does not exceed the skill's level. For
					// example, with 5 current spells, boxes from index 4 onward can be locked.
					if (myGameManager.mySpellManager.IsSkillLevelBreak(rawSkillName) && myBox.myText.text != "???" && count >= _char.allCurrentSpellNames.Count - 1 && myGameManager.partySkillLevel <= myCurLevel)
					{
						myBox.myBrainNode.myLockIcon.SetActive(true);
						myBox.myBrainNode.isLockVisible = true;
					}
					else
					{
						myBox.myBrainNode.myLockIcon.SetActive(false);
						myBox.myBrainNode.isLockVisible = false;
					}

					// These backings and isSkill are provisional. UpdateColors, reached through
					// CheckNewPos at the end of ProcessSpellCreationWindow, sets both backings
					// again from isSkill.
					if (myGameManager.mySpellManager.IsSkillMemory(rawSkillName))
					{
						myBox.myBrainNode.skillBacking.SetActive(true);
						myBox.myBrainNode.memoryBacking.SetActive(false);
						myBox.myBrainNode.isSkill = false;
					}
					else
					{
						myBox.myBrainNode.skillBacking.SetActive(false);
						myBox.myBrainNode.memoryBacking.SetActive(true);
						myBox.myBrainNode.isSkill = true;

					}

					// A known name marks the node revealed, hides the level badge and enlarges the
					// text by 1.2; unknown cells keep showing their level.
					if (myBox.myText.text != "???")
					{
						myBox.myBrainNode.hasRevealed = true;

						myBox.myLevelBacking.gameObject.SetActive(false);
						myBox.myLevelText.gameObject.SetActive(false);

						myBox.myText.gameObject.transform.localScale = Vector3.one*1.2f*spellTextScaler;
					}
				}
				else
				{
					myBox.isActive = false;
					myBox.myBrainNode.gameObject.SetActive(false);
				}

				// Every cell still showing "???", inactive ones included, gets the skill backing
				// here.
				if (myBox.myText.text == "???")
				{
					myBox.myBrainNode.skillBacking.SetActive(true);
					myBox.myBrainNode.memoryBacking.SetActive(false);
				}
				myBox.myBrainNode.isActive = true;
				count++;
			}

			QuickCloseMiniBrain();
			StartCoroutine(OpenScroll());
		}
	}

	/// <summary>
	/// Timeline after OpenBrain: the scroll becomes active at 0.3 s and the bottom bar shows at 0.5
	/// s. Only then is blockClose released, so no close or character switch can start during the
	/// opening.
	/// </summary>
	IEnumerator OpenScroll()
	{
		yield return new WaitForSeconds(0.3f);
		isScrollActive = true;
		yield return new WaitForSeconds(0.2f);
		myGameManager.myMenuManager.ShowBottomBar(isActive);

		blockClose = false;
	}
  	/// <summary>
  	/// Ignored while blockClose is set, so a close requested during the 0.5 s opening is dropped,
  	/// not queued.
  	/// </summary>
  	public void CloseBrain()
  	{
  		if (blockClose == false)
  		{
			blockClose = true;
			StartCoroutine(DelayedCloseBrain());
		}
		
  	}
  	/// <summary>
  	/// Clearing isActive on each BrainNode starts its slide-down and shrink in BrainNode.Update.
  	/// The GameObjects are disabled only after 0.4 s, so that animation stays visible.
  	/// </summary>
  	IEnumerator DelayedCloseBrain()
  	{
  		isActive = false;
		myGameManager.myMenuManager.ShowBottomBar(isActive);

  		foreach (SpellBox myBox in allSpellBoxes)
		{
			myBox.myBrainNode.isActive = false;
			myBox.myText.gameObject.SetActive(false);
		}

		// Saves the cursor on the shown character's HUD so OpenBrain can restore it next time.
		foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
		{
			if (currentCharacter == currentChar.myID)
			{
				currentChar.brainX = xPos;
				currentChar.brainY = yPos;

				break;
			}
		}

  		yield return new WaitForSeconds(0.4f);
  		isScrollActive = false;

  		foreach (SpellBox myBox in allSpellBoxes)
		{
			myBox.myBrainNode.gameObject.SetActive(false);
		}

		blockClose = false;
  	}

  	/// <summary>
  	/// Builds four parallel lists, one entry per spell in the character's allSpells, then opens or
  	/// closes the grid with them. A spell counts as discovered when its lowercased raw name is in
  	/// allCurrentSpellNames and a SpellStats entry matches its full name. Otherwise it shows as
  	/// "???" with the raw skill's level, or with "?" if no entry has that name either.
  	/// </summary>
  	public void ProcessSpellCreationWindow(bool isOpening, int characterID)
	{
		if (characterID != currentCharOpenID)
		{
			//force an open when used cross-character or the window does not reconstruct.
			isOpening = true;
		}
		currentCharOpenID = characterID;

		List<string> incomingSpellName = new List<string>();
		List<string> incomingSpellFlavor = new List<string>();
		List<string> incomingSpellDescription = new List<string>();
		// Taken by list index, while the loop below matches HUDs by myID.
		CharacterHUD currentOpenSpell = myGameManager.allCharacterUI[characterID];
		List<string> incomingLevelInfo = new List<string>();

		print("opening spell brain window");

		myGameManager.myAudioManager.PlayPoolOrGeneric("vkjoyclickpool");
		myGameManager.myTextManager.BreakSpellEntryText(0f);

		//close all other spell windows
		foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
		{
			currentChar.isSpellsOpen = false;
		}

		foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
		{
			if (currentChar.myID == characterID)
			{
				currentChar.isSpellsOpen = isOpening;

				foreach (string currentName in currentChar.allSpells)
				{
					string currentLowerName = currentName.ToLower();
					string rawSkillName = myGameManager.mySpellManager.ReturnRawSkillName(currentName, true).ToLower();
					bool discovered = false;

					if (currentChar.allCurrentSpellNames.Contains(rawSkillName))
					{
						foreach (SpellManager.SpellStats spell in myGameManager.mySpellManager.allSpells)
						{
							if(spell.spellName.ToLower() == currentLowerName)
							{
								// OpenBrain receives the flavor list as its description and the
								// description list as its flavor. A memory therefore shows just
								// its name in the header and its spellDescription in
								// descriptionText. Other spells show spellDescription, prefixed by
								// the looked-up "free" word when free-cast, after the name in the
								// header, and spellFlavor in descriptionText.
								if (spell.isMemory)
								{
									incomingSpellName.Add(spell.spellDetectionName);
									incomingSpellFlavor.Add("");
									incomingLevelInfo.Add("" + spell.assignedLevel);
									incomingSpellDescription.Add(spell.spellDescription);
								}
								else
								{
									incomingSpellName.Add(spell.spellDetectionName);

									if (spell.isFreeCast)
									{
										incomingSpellFlavor.Add(" [" + myGameManager.mySaveManager.ReturnLookup("word", "free").ToUpper() + "]  " + spell.spellDescription);
									}
									else
									{
										incomingSpellFlavor.Add(spell.spellDescription);
									}

									incomingLevelInfo.Add("" + spell.assignedLevel);
									incomingSpellDescription.Add(spell.spellFlavor);
								}
								
								discovered = true;
								break;
							}
						}
					}

					if (discovered == false)
					{
						// The "???" placed in the flavor list becomes the box description, which
						// UpdateColors uses to style the cell as unknown.
						incomingSpellName.Add("???");
						incomingSpellFlavor.Add("???");
						incomingSpellDescription.Add(" ");

						bool foundSpell = false;
						foreach (SpellManager.SpellStats spell in myGameManager.mySpellManager.allSpells)
						{
							if (spell.spellName.ToLower() == rawSkillName)
							{
								incomingLevelInfo.Add("" + spell.assignedLevel);
								foundSpell = true;
								break;
							}
						}

						if (foundSpell == false)
						{
							incomingLevelInfo.Add("?");
						}
					}
				}
			}
		}

		if (isOpening)
		{
			foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
			{
				if (currentChar != currentOpenSpell)
				{
					currentChar.myPortraitHead.myAnimator.SetBool("isSkillsActive", false);
				}
				else
				{
					currentChar.myPortraitHead.myAnimator.SetBool("isSkillsActive", isOpening);
				}
			}

			OpenBrain(incomingSpellName, incomingSpellFlavor, incomingLevelInfo, incomingSpellDescription, currentOpenSpell);
			myGameManager.myToolTip.ClearAll();
		}
		else
		{
			foreach (CharacterHUD currentChar in myGameManager.allCharacterUI)
			{
				if (currentChar != currentOpenSpell)
				{
					currentChar.myPortraitHead.myAnimator.SetBool("isSkillsActive", false);
				}
				else
				{
					currentChar.myPortraitHead.myAnimator.SetBool("isSkillsActive", isOpening);
				}
			}

			// The grid is closed only when MainGameState is 1; otherwise only the portraits and
			// the manager flags change.
			if (myGameManager.MainGameState == 1)
			{
				CloseBrain();
			}
		}

		myGameManager.OpenSkillContainer(isOpening, "", false);
		myGameManager.isInSpellMode = isOpening;
		myGameManager.isInSpellCreationMode = isOpening;
		myGameManager.isAtoZActive = myGameManager.isInSpellCreationMode;

		// Refreshes the highlight and header for the restored cursor without the move sound; if
		// that cell is now inactive, the cursor stays and only the colors update.
		CheckNewPos(xPos, yPos, true);
	}

	/// <summary>
	/// Copies each box's selection onto its node every frame, even while the grid is closed.
	/// </summary>
	private void Update()
	{
		foreach (SpellBox myBox in allSpellBoxes)
		{
			myBox.myBrainNode.isSelected = myBox.isSelected;
		}

		if (isActive)
		{
			GetDescription();

			if (myGameManager.isIngamePaused("brain") == false)
			{
				int count = 0;
				foreach (SpellBox checkBox in allSpellBoxes)
				{
				   // Only the first clicked box is handled; the list index doubles as the raycast
				   // ID set in CreateDisplay.
				   if (myGameManager.CheckRaycastClick("brainnode", count.ToString()))
					{
	    					CheckNewPos(checkBox.xPos, checkBox.yPos);
	    					break;  
					}

					count++;
				}

				// Each arrow is checked separately, so two arrows pressed in the same frame apply
				// one after the other.
				if (myGameManager.myControlManager.LeftArrow(false, false, "menu"))
				{
					CheckNewPos(xPos - 1, yPos); 
				}
				if (myGameManager.myControlManager.RightArrow(false, false, "menu"))
				{
					CheckNewPos(xPos + 1, yPos); 
				}
				if (myGameManager.myControlManager.UpArrow(false, false, "menu"))
				{
					CheckNewPos(xPos, yPos - 1); 
				}
				if (myGameManager.myControlManager.DownArrow(false, false, "menu"))
				{
					CheckNewPos(xPos, yPos + 1); 
				}
			}
		}	
	}

	/// <summary>
	/// Cycles through characters 0 to 3 with wrap-around: left from 0 gives 3, and right from 3
	/// gives 0. If both inputs read true in one call, the first switch opens the grid and sets
	/// blockClose, so the second is skipped. Returns true when a switch happened.
	/// </summary>
	public bool CheckJoypadLeftRight()
	{
		bool hasSwitched = false;

		if (myGameManager.myTestBot.useRewired)
		{
			if (myGameManager.myControlManager.Brainleft() == true && blockClose == false)
			{
				myGameManager.blockRot = 1f;

				if (currentCharacter > 0)
				{
					currentCharacter--;
				}
				else
				{
					currentCharacter = 3;
				}

				hasSwitched = true;
				ProcessSpellCreationWindow(true, currentCharacter);
			}
			if (myGameManager.myControlManager.BrainRight() == true && blockClose == false)
			{
				myGameManager.blockRot = 1f;

				if (currentCharacter < 3)
				{
					currentCharacter++;
				}
				else
				{
					currentCharacter = 0;
				}

				hasSwitched = true;
				ProcessSpellCreationWindow(true, currentCharacter);
			}
			
		}

		return hasSwitched;
	}

	/// <summary>
	/// Leaves lerpTarg unchanged when no box matches the cursor, as at Start before the grid
	/// exists.
	/// </summary>
	void GetDescription()
	{
		foreach (SpellBox myBox in allSpellBoxes)
		{
			if (myBox.xPos == xPos && myBox.yPos == yPos)
			{
				lerpTarg = myBox.myText.transform.position;
			}
		}
	}

	/// <summary>
	/// Accepts a cell only inside 0..totalX-1 by 0..totalY-1 and only if its box is active;
	/// otherwise the cursor stays put. For example, at x=0 a left arrow asks for x=-1 and is
	/// rejected. UpdateColors runs in both cases. _isSetup suppresses the sound and MiniOpen.
	/// </summary>
	public void CheckNewPos(int _x, int _y, bool _isSetup = false)
	{
		bool isValid = true;

		if (_x >= totalX)
		{
			isValid = false;
		}
		if (_x < 0)
		{
			isValid = false;
		}
		if (_y >= totalY)
		{
			isValid = false;
		}
		if (_y < 0)
		{
			isValid = false;
		}

		foreach (SpellBox myBox in allSpellBoxes)
		{
			if (myBox.xPos == _x && myBox.yPos == _y)
			{
				if (!myBox.isActive)
				{
					isValid = false;
					break;
				}
			}
		}

		if (isValid)
		{
			xPos = _x;
			yPos = _y;

			if (!_isSetup)
			{
				myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
				myGameManager.myMenuManager.bottomScroll.MiniOpen();
			}
		}

		UpdateColors();
	}

	/// <summary>
	/// Restyles every box: the cursor cell sets the header and description texts and gets brighter
	/// colors, while the other cells are greyed. An x scale of -1 mirrors the text, and skills and
	/// memories use slightly different text scales. A "???" description overrides both cases with
	/// the memory backing and white or very dark text.
	/// </summary>
	void UpdateColors()
	{
		foreach (SpellBox myBox in allSpellBoxes)
		{
			if (myBox.xPos == xPos && myBox.yPos == yPos)
			{
				// Header forms: "???" for an unknown cell, "NAME: DESCRIPTION" when a description
				// exists, or just the name when it is empty, as for memories.
				if (myBox.description == "???")
				{
					myGameManager.myMenuManager.headerText.text = myBox.description.ToUpper();
				}
				else if (myBox.description != "")
				{
					myGameManager.myMenuManager.headerText.text = myBox.myText.text + ": " + myBox.description.ToUpper();
				}
				else
				{
					myGameManager.myMenuManager.headerText.text = myBox.myText.text;
				}

				myGameManager.myMenuManager.descriptionText.text = myBox.flavor;

				if (myBox.myBrainNode.isSkill)
				{
					myBox.myText.color = Color.black;
					myBox.myText.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f)*(spellTextScaler + 0.025f);

					myBox.myBrainNode.skillBacking.SetActive(true);
					myBox.myBrainNode.memoryBacking.SetActive(false);
				}
				else
				{
					myBox.myText.color = Color.white;
					myBox.myText.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f)*(spellTextScaler/0.98f);

					myBox.myBrainNode.skillBacking.SetActive(false);
					myBox.myBrainNode.memoryBacking.SetActive(true);
				}

				if (myBox.description == "???")
				{
					myBox.myText.color = Color.white;
					myBox.myBrainNode.skillBacking.SetActive(false);
					myBox.myBrainNode.memoryBacking.SetActive(true);
				}
				
				myBox.isSelected = true;
			}
			else
			{
				if (myBox.myBrainNode.isSkill)
				{
					myBox.myText.color = new Color(0.25f, 0.25f, 0.25f);
					myBox.myText.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f)*(spellTextScaler + 0.025f);

					myBox.myBrainNode.skillBacking.SetActive(true);
					myBox.myBrainNode.memoryBacking.SetActive(false);
				}
				else
				{
					myBox.myText.color = new Color(0.65f, 0.65f, 0.65f);
					myBox.myText.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f)*(spellTextScaler/0.95f);

					myBox.myBrainNode.skillBacking.SetActive(false);
					myBox.myBrainNode.memoryBacking.SetActive(true);
				}
				if (myBox.description == "???")
				{
					myBox.myText.color = new Color(0.15f, 0.15f, 0.15f);
					myBox.myBrainNode.skillBacking.SetActive(false);
					myBox.myBrainNode.memoryBacking.SetActive(true);
				}

				myBox.isSelected = false;
			}
		}
	}
}
