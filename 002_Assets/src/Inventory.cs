/*
 * Manages the player's tabbed inventory: it fills each tab ("scroll") with collectable entries
 * from the save manager, builds an animated vertical list of row objects for the selected tab, and
 * drives item collection popups, monster-card deck selection and potion filling.
 * allInventoryScroll holds the tabs, currentShopItemY indexes the open tab, and currentShopItemX
 * is the selected row, matched against each row's yPosition. LoadNamesAndLinks fills the tabs
 * first; ActivateShop opens the menu through GenerateShop, which destroys and rebuilds every row;
 * MoveShop changes the selection; and Update eases scale, position and highlight every frame.
 * Potion creation reuses the same list: picking a potion switches to the ingredients tab, and each
 * ingredient added reveals letters of the potion's name until every letter is revealed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Tabs in display order; a tab's position in this list is the index stored in currentShopItemY
	/// and resolved by ReturnInventoryScrollById, while name lookups compare lowercase names.
	/// </summary>
	public List<InventoryScroll> allInventoryScroll = new();
	public GameManager myGameManager;
	/// <summary>
	/// While true, Update adjusts the scroll arrows, runs the card count on the cards tab and eases
	/// the deck pulse container.
	/// </summary>
	public bool isShopActive;
	public bool isPotionActive;
	/// <summary>
	/// isShopping is set by DelayedActivateShop; while it or isPotioning is true, Update keeps row
	/// highlights current and expands the list container to full width.
	/// </summary>
	public bool isShopping;
	public bool isPotioning;
	[Header("Inventory Scroll System")] public InventoryScroll currentInventoryScroll;
	public MessageCounter combinedMessageCounter;
	public GameObject shopItemContainerMain;
	public string inventoryState;

	[Header("TAB CONTAINER")] public GameObject tabContainer;
	public int savedBuyPrice;
	public bool isBuyingStuff;


	/// <summary>
	/// Raised at the start of MoveShop and lowered before it regenerates or repositions, so it only
	/// guards the synchronous body of one call.
	/// </summary>
	private bool blockShopInput;
	/// <summary>
	/// Vertical offset added to every row's position; Update eases it toward a target derived from
	/// the selected row so the list scrolls smoothly.
	/// </summary>
	private float shopHoriLerp;
	/// <summary>
	/// Distance between neighbouring rows; row i sits at shopHoriLerp minus i times this value.
	/// </summary>
	public float shopSpacer = .3f;
	public bool canShopScroll;
	/// <summary>
	/// Selected row index, compared against ShopItemContainer.yPosition by highlighting, tickbox
	/// toggling and header updates.
	/// </summary>
	public int currentShopItemX;
	/// <summary>
	/// Index of the open tab in allInventoryScroll; DelayedActivateShop reopens this tab and
	/// MoveShop steps it.
	/// </summary>
	public int currentShopItemY;
	/// <summary>
	/// Lowercase names of the ticked cards; RebuildCardList rewrites it from the rows,
	/// SetupShopTickboxes reapplies it to new rows, and UpdateCardCount compares its size with
	/// maxCalcCount.
	/// </summary>
	public List<string> myCardHand = new();
	public List<string> defaultCardHand = new();
	/// <summary>
	/// True during the three-second wait in AddCollectableDelayed; Update moves the popup toward
	/// its on-screen point while true and shrinks it to zero otherwise.
	/// </summary>
	public bool isCollecting;
	public GameObject collectableMount;
	public bool isShopCardsDisplaying;
	public float shopIconScale;
	public Vector3 shopContainerActiveOffset;
	public GameObject deckPulseContainer;
	public GameObject deckConfirmedIcon;
	public GameObject deckNotConfirmedIcon;
	/// <summary>
	/// Target scale for the deck pulse container: 1 at rest and 1.3 for 0.2 seconds while
	/// PulseDeckContainer runs.
	/// </summary>
	private float deckContainerScaler;

	/// <summary>
	/// Base ingredient list; GenerateDyanmicIngredients copies it into allDynamicIngredients and
	/// rebuilds the ingredients tab from both lists.
	/// </summary>
	[Header("Shop")] public List<CollectableItem> allIngredients = new();
	public List<CollectableItem> allDynamicIngredients = new();
	public List<CollectableItem> allPotionIngredients = new();

	/// <summary>
	/// Set by GenerateShop in potion creation: true on the ingredients tab and false on the potions
	/// tab; Update uses it to grow the mounted potion to 0.35 or shrink it to zero.
	/// </summary>
	public bool isIngredientPotionMode;

	/// <summary>
	/// Rows whose local y is above minNode's plus minHideOffset, or below maxNode's plus
	/// maxHideOffset, get zero height and a hidden icon in Update.
	/// </summary>
	public float minHideOffset;

	public float maxHideOffset;

	public GameObject minNode;

	public GameObject maxNode;

	/// <summary>
	/// Mirrors whether the row built last by GenerateShop is the back item; because the back item
	/// is appended last, it stays true only when a back row exists.
	/// </summary>
	public bool isUsingBackButton;

	public ShopItemContainer backingButton;

	public GameObject shopContainer;

	public GameObject itemContainerPrefab;

	public GameObject shopItemContainer;

	/// <summary>
	/// Only one popup exists at a time: AddCollectableDelayed destroys the previous one before
	/// SpawnCollectableContainer creates the next.
	/// </summary>
	public CollectableItemIcon currentCollectablePopup;

	public GameObject shopUIContainer;

	public Vector3 descriptionContainerStartPos;

	/// <summary>
	/// Debounce for ActivateShop: cleared when a toggle starts and set again only after
	/// DelayedActivateShop's 0.1-second wait, so repeated calls in between are ignored.
	/// </summary>
	public bool canActivate;

	public Texture cardTickTexture;
	public Texture cardXTexture;
	/// <summary>
	/// Cached size of myCardHand; UpdateCardCount shows the deck as complete once this reaches
	/// maxCalcCount.
	/// </summary>
	public int cardCalcDetails;
	public int maxCalcCount;
	public TextMeshProUGUI topArrowText;
	public TextMeshProUGUI bottomArrowText;
	public GameObject shopContextContainer;
	public Vector2 topArrowStartPos;
	public Vector2 bottomArrowStartPos;
	/// <summary>
	/// Vertical shift for the scroll arrows: (0, -220) while potioning with a potion active,
	/// otherwise zero.
	/// </summary>
	public Vector2 arrowOffset;

	public Vector3 collectedItemOffset;

	/// <summary>
	/// Destroyed and cleared when EndPotionCreation reaches the script's success step.
	/// </summary>
	public List<GameObject> allActivePotionsContainers = new();
	[Header("Potion Creation")] public bool canBeginPotionCreation;
	public bool isPotionCreationActive;
	public CryptmasterScript potionCraftingScript;
	public CollectableItem targetPotion;
	/// <summary>
	/// Jitter targets regenerated once a second by SlowLoop; Update eases the mounted potion toward
	/// them slowly, so the potion drifts instead of snapping.
	/// </summary>
	public Vector3 potionOffset;
	public Vector3 potionRotOffset;
	/// <summary>
	/// Clone of the selected potion's icon, parented to the crypt master's potion mount;
	/// SetupTargetPotion destroys any earlier one first.
	/// </summary>
	public CollectableItemIcon currentPotionMounted;
	/// <summary>
	/// Lowercase detection name of the potion being filled; CheckAllRevealedPotionLetters and
	/// CheckPotionComplete look the potion up by this name.
	/// </summary>
	public string currentPotionName;

	[Header("Advanced Item Properties")] public List<AdvancedItemProperty> allItemProperties = new();
	/// <summary>
	/// Hides both shop containers, sets the deck scale to rest, enables ActivateShop and schedules
	/// SlowLoop to run every second after a one-second delay.
	/// </summary>
	private void Start()
	{
		shopContainer.SetActive(false);

		shopUIContainer.SetActive(false);
		deckContainerScaler = 1;
		canActivate = true;
		InvokeRepeating("SlowLoop", 1, 1);
	}

	/// <summary>
	/// While potioning, picks a new random position within ±0.03 on each axis and a rotation of
	/// -90±25 degrees on x, ±25 on y and 0 on z for the mounted potion.
	/// </summary>
	void SlowLoop()
	{
		if (isPotioning)
		{
			float potionOffsetRand = .03f;
			potionOffset = new Vector3(Random.Range(-potionOffsetRand,potionOffsetRand),Random.Range(-potionOffsetRand,potionOffsetRand),Random.Range(-potionOffsetRand,potionOffsetRand));
			float potionRotRand = 25;
			potionRotOffset = new Vector3(-90 + Random.Range(-potionRotRand,potionRotRand),Random.Range(-potionRotRand,potionRotRand),Random.Range(0,0));
		}
	}

	/// <summary>
	/// Fills the tabs from the save manager's warp, quest and hint lists, then rebuilds the cards
	/// tab and re-evaluates advanced item states. FillInventoryScroll skips detection names a tab
	/// already holds, so calling this again adds no duplicate entries.
	/// </summary>
	public void LoadNamesAndLinks()
	{
		foreach (SaveManager.WarpList warpLinkedName in myGameManager.mySaveManager.allWarpLists)
		{
			// Warps go into the "warps" tab with isWarp set and no flag check, so they are
			// castable and their collected state is decided later by GenerateShop from revealed
			// map nodes; the long description is passed both as subtext and as description.
			myGameManager.myInventory.FillInventoryScroll("warps",
				warpLinkedName.baseWarpName,
				warpLinkedName.warpName,
				0,
				warpLinkedName.warpDescriptionLong,
				warpLinkedName.warpDescriptionLong,
				"warp01",
				"",
				true,
				"",
				myGameManager.mySaveManager.ReturnLookup("word", "warp"));
		}

		// Quests and hints go into whichever tab their groupName names; a group with no matching
		// tab is dropped by FillInventoryScroll.
		foreach (SaveManager.QuestList questListMain in myGameManager.mySaveManager.allQuestLists)
		{
			myGameManager.myInventory.FillInventoryScroll(
				questListMain.groupName,
				questListMain.baseName,
				questListMain.displayName,
				questListMain.optionsCount,
				questListMain.optionalSubText,
				questListMain.optionalDesc,
				questListMain.prefabName,
				questListMain.flagCheck,
				false,
				questListMain.optionalScript,
				questListMain.optionalUIUseContext);
		}

		foreach (SaveManager.QuestList hintList in myGameManager.mySaveManager.allHintLists)
		{
			myGameManager.myInventory.FillInventoryScroll(
				hintList.groupName,
				hintList.baseName,
				hintList.displayName,
				hintList.optionsCount,
				hintList.optionalSubText,
				hintList.optionalDesc,
				hintList.prefabName,
				hintList.flagCheck,
				false,
				hintList.optionalScript,
				hintList.optionalUIUseContext);
		}


		// The cards tab is rebuilt before the save manager's card update runs.
		LoadStartCardList();
		myGameManager.mySaveManager.UpdateMonsterCardsFromSavedLookup();

		UpdateAdvancedItems();
	}

	/// <summary>
	/// Computes each property's actualState: it starts at startState and each lookup whose flags
	/// all pass overwrites it with that lookup's targetState, so the last passing lookup wins.
	/// Example: startState 0, lookup A (target 1, all flags set), lookup B (target 2, one flag
	/// unset) gives 1. A lookup with an empty flag list always passes.
	/// </summary>
	void UpdateAdvancedItems()
	{
		foreach (AdvancedItemProperty advancedItemProperty in allItemProperties)
		{
			int updatedState = advancedItemProperty.startState;
			foreach (AdvancedItemPropertyLookup advancedItemPropertyLookup in advancedItemProperty.myLookup)
			{
				//check flags 
				bool isFlagChecked = false;
				foreach (string s in advancedItemPropertyLookup.flagCheck)
				{
					if (!myGameManager.mySaveManager.CheckFlag(s))
					{
						isFlagChecked = true;
						break;
					}
				}

				if (!isFlagChecked)
				{
					updatedState = advancedItemPropertyLookup.targetState;
				}
			}

			advancedItemProperty.actualState = updatedState;
		}
	}

	/// <summary>
	/// Returns the actualState of the first property whose name matches ignoring case, or 0 when
	/// none matches.
	/// </summary>
	public int ReturnAdvancedState(string _stateName)
	{
		int returnState = 0;
		foreach (AdvancedItemProperty advancedItemProperty in allItemProperties)
		{
			if (advancedItemProperty.propertyName.ToLower() == _stateName.ToLower())
			{
				returnState = advancedItemProperty.actualState;
				break;
			}
		}

		return returnState;
	}

	/// <summary>
	/// Shows the badge when its count is positive, hides it while the crypt master is running or
	/// trying to run, and writes the count as text in every case.
	/// </summary>
	void UpdateMessageCounter(MessageCounter _targ)
	{
		if (_targ.myCount > 0)
		{
			_targ.isActive = true;
		}
		else
		{
			_targ.isActive = false;
		}

		if (myGameManager != null)
		{
			if (myGameManager.myCryptMaster != null)
			{
				if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
				{
					_targ.isActive = false;
				}
			}
		}

		_targ.gameObject.SetActive(_targ.isActive);
		_targ.myText.text = _targ.myCount.ToString();
	}

	/// <summary>
	/// Colours the open tab white and grows its icon toward 24 (0.8 × 30) on x and y, while the
	/// other tabs get the menu's deselected colour and ease toward 15 (0.5 × 30). Tabs whose build
	/// flags failed get half that colour, applied after the highlight so it wins even for the open
	/// tab. Nothing happens while no tab is open.
	/// </summary>
	void UpdateShopTabs(bool _doesSnap)
	{
		if (currentInventoryScroll != null)
		{
			foreach (InventoryScroll inventoryScroll in allInventoryScroll)
			{
				if (inventoryScroll == currentInventoryScroll)
				{
					inventoryScroll.myTabImage.color = Color.white;
					inventoryScroll.tabScale = .8f;
				}
				else
				{
					inventoryScroll.myTabImage.color = myGameManager.myMenuManager.deselectedOptionsColor;
					inventoryScroll.tabScale = .5f;
				}

				inventoryScroll.myTabIcon.transform.localScale = Vector3.Lerp(inventoryScroll.myTabIcon.transform.localScale,
					new Vector3(1, 1, 0.01f) * inventoryScroll.tabScale * 30, Time.deltaTime * 22);

				if (!inventoryScroll.isBuildable)
				{
					// Dividing a Color by 2 halves every channel, alpha included, so unbuildable
					// tabs also turn more transparent.
					inventoryScroll.myTabImage.color = myGameManager.myMenuManager.deselectedOptionsColor / 2;
				}
			}
		}
	}

	/// <summary>
	/// Per-frame animation: container width, unread badges, the collection popup, row layout and
	/// visibility, arrow offset, deck pulse and the mounted potion.
	/// </summary>
	private void Update()
	{
		// The list container eases to full size while shopping or potioning and collapses to zero
		// width otherwise, with the same rate of 32 per second.
		if (isShopping || isPotioning)
		{
			myGameManager.myInventory.UpdatePotionShop();
			UpdateShopTabs(false);
			shopItemContainerMain.transform.localScale =
				Vector3.Lerp(shopItemContainerMain.transform.localScale, Vector3.one, Time.deltaTime * 32);
		}
		else
		{
			shopItemContainerMain.transform.localScale =
				Vector3.Lerp(shopItemContainerMain.transform.localScale, new Vector3(0, 1, 1), Time.deltaTime * 32);
		}

		// Each tab's badge shows its own unread count, and the combined badge shows the sum over
		// all tabs.
		foreach (InventoryScroll inventoryScroll in allInventoryScroll)
		{
			inventoryScroll.myMessageCounter.myCount = inventoryScroll.numberOfUnreadMessages;
			UpdateMessageCounter(inventoryScroll.myMessageCounter);
		}

		int combinedCounter = 0;
		foreach (InventoryScroll inventoryScroll in allInventoryScroll)
		{
			combinedCounter += inventoryScroll.numberOfUnreadMessages;
		}

		combinedMessageCounter.myCount = combinedCounter;
		UpdateMessageCounter(combinedMessageCounter);

		// While collecting, the popup eases to the top collectable point plus collectedItemOffset
		// at its base scale; afterwards it eases toward a fixed nearby offset and shrinks to zero.
		if (currentCollectablePopup != null)
		{
			if (isCollecting)
			{
				currentCollectablePopup.transform.position = Vector3.Lerp(currentCollectablePopup.transform.position,
					myGameManager.myMenuManager.collectableTopWorld.transform.position + collectedItemOffset,
					Time.deltaTime * 9);
				currentCollectablePopup.transform.localScale =
					Vector3.Lerp(currentCollectablePopup.transform.localScale,
						Vector3.one * (currentCollectablePopup.baseScale * currentCollectablePopup.currentBaseScale) / 100,
						Time.deltaTime * 11);
			}
			else
			{
				currentCollectablePopup.transform.position = Vector3.Lerp(currentCollectablePopup.transform.position,
					myGameManager.myMenuManager.collectableTopWorld.transform.position + new Vector3(-0.25f, .17f, -1), Time.deltaTime * 9);
				currentCollectablePopup.transform.localScale = Vector3.Lerp(currentCollectablePopup.transform.localScale, Vector3.zero,
					Time.deltaTime * 11);
			}
		}

		if (currentInventoryScroll != null)
		{
			if (currentInventoryScroll.currentShopContainer)
			{
				// Rows beyond the fourth scroll the list: selected yPosition 7 gives 3, so the
				// target offset is 3·spacer + 2·spacer = 5·spacer and row 7 sits at 5·spacer −
				// 7·spacer = −2·spacer. At yPosition 4 or less the target stays 2·spacer and the
				// list does not move.
				int converterVar = Mathf.Clamp(currentInventoryScroll.currentShopContainer.yPosition - 4, 0, 999);
				shopHoriLerp = Mathf.Lerp(shopHoriLerp, converterVar * shopSpacer + shopSpacer * 2,
					Time.deltaTime * 12);
				int incre = 0;
				// Easing speed for row scale: twice the row count clamped to 27–35, then lowered
				// by 2 per row while above 12, so lower rows ease in later. With 20 rows the
				// speeds run 35, 33, …, 13, then stay at 11.
				float itemScaler = Mathf.Clamp(currentInventoryScroll.allShopContainers.Count * 2, 27, 35);

				foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
				{
					if (scrollContainer != null)
					{
						scrollContainer.myHighlightedBacking.SetActive(scrollContainer.isHighlighted);
						float newScaler = 1;
						if (scrollContainer.isHighlighted)
						{
							newScaler = 1.01f;
						}

						// The tab's doesBlockUseButton hides use buttons, except while potioning,
						// where they are shown regardless.
						bool doesAllowUse = !currentInventoryScroll.doesBlockUseButton;
						if (isPotioning)
						{
							doesAllowUse = true;
						}


						if (scrollContainer.myCollectableItem != null)
						{
							// Items are blocked whenever an enemy is loaded; with no game manager
							// the previous blocked state is left as it was.
							bool isInBattle = false;
							if (myGameManager != null)
							{
								if (myGameManager.currentlyLoadedEnemy)
								{
									isInBattle = true;
								}

								if (isInBattle)
								{
									scrollContainer.myCollectableItem.isBeingBlocked = true;
								}
								else
								{
									scrollContainer.myCollectableItem.isBeingBlocked = false;
								}
							}

							// The use button and its label appear only for castable, unblocked
							// items; cast attempts of blocked items are ignored in
							// ActivateCollectableItem too.
							if (scrollContainer.myCollectableItem.isCastable && !scrollContainer.myCollectableItem.isBeingBlocked)
							{
								scrollContainer.myUseText.text = scrollContainer.myCollectableItem.castContext;
								scrollContainer.myUseObj.SetActive(doesAllowUse);
							}
							else
							{
								scrollContainer.myUseObj.SetActive(false);
							}
						}

						// Width grows to 1.01 when highlighted, height follows visibleScale (0 for
						// rows outside the window) and depth stays 0.1, all scaled by the row's
						// own addScaler and shopIconScale.
						scrollContainer.transform.localScale = Vector3.Lerp(scrollContainer.transform.localScale,
							new Vector3(1 * newScaler, 1 * scrollContainer.visibleScale, 0.1f) *
							(1 + scrollContainer.addScaler) * shopIconScale,
							Time.deltaTime * itemScaler);
						
						// Position is written directly every frame, so rows follow shopHoriLerp
						// exactly and only the list offset itself is eased.
						scrollContainer.transform.position = shopItemContainer.transform.position +
						                                     new Vector3(0, shopHoriLerp + incre * -shopSpacer, 0) +
						                                     shopContainerActiveOffset;
						if (scrollContainer.transform.localPosition.y > minNode.transform.localPosition.y + minHideOffset
						    || scrollContainer.transform.localPosition.y < maxNode.transform.localPosition.y + maxHideOffset)
						{
							scrollContainer.isVisible = false;
							scrollContainer.visibleScale = 0;
							if (scrollContainer.myIcon)
							{
								scrollContainer.myIcon.gameObject.SetActive(false);
							}
						}
						else
						{
							scrollContainer.isVisible = true;
							scrollContainer.visibleScale = 1;
							if (scrollContainer.myIcon)
							{
								scrollContainer.myIcon.gameObject.SetActive(true);
							}
						}

						// The new-item marker follows isNewItem, which collection sets and closing
						// the menu clears.
						if (scrollContainer.myCollectableItem != null)
						{
							scrollContainer.messageAlertObj.SetActive(scrollContainer.myCollectableItem.isNewItem);
						}

						//icon positions
						if (scrollContainer.myIcon)
						{
							scrollContainer.myIcon.transform.position = scrollContainer.myIconMount.transform.position;

							// Ticked cards face forward with a white name and the toggle label;
							// unticked cards lie tilted with a grey name and the cast label,
							// giving the deck state at a glance.
							if (scrollContainer.myIcon.isCard)
							{
								if (scrollContainer.myIcon.isTickboxActive)
								{
									scrollContainer.myIcon.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
									scrollContainer.myName.color = Color.white;
									scrollContainer.myUseText.text = scrollContainer.myCollectableItem.toggleContext.ToUpper();
									scrollContainer.myIcon.tagObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
								}
								else
								{
									scrollContainer.myIcon.transform.rotation = Quaternion.Euler(new Vector3(-60, 90, 270));
									scrollContainer.myIcon.tagObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 150, 0));
									scrollContainer.myUseText.text = scrollContainer.myCollectableItem.castContext.ToUpper();
									scrollContainer.myName.color = new Color(.6f, .6f, .6f,1);
								}
							}
						}
					}

					// Lowers the easing speed for the next row, as described above.
					if (itemScaler > 12)
					{
						itemScaler = itemScaler - 2;
					}

					incre++;
				}
			}
		}

		if (isShopActive)
		{
			if (currentInventoryScroll != null)
			{
				// Arrow offsets and the deck count update only while the list is scrollable and
				// has a selected row; otherwise header and description are cleared unless the
				// brain controller is active.
				if (canShopScroll && currentInventoryScroll.currentShopContainer != null)
				{
					if (isPotioning)
					{
						if (isPotionActive)
						{
							arrowOffset = new Vector2(0, -220);
						}
						else
						{
							arrowOffset = new Vector2(0, 0);
						}
					}
					else
					{
						arrowOffset = new Vector2(0, 0);
					}


					if (currentInventoryScroll.inventoryScrollName.ToLower() == "cards")
					{
						UpdateCardCount();
					}
				}
				else
				{
					if (!myGameManager.myBrainController.isActive)
					{
						myGameManager.myMenuManager.descriptionText.text = "";
						myGameManager.myMenuManager.headerText.text = "";
					}
				}
			}

			deckPulseContainer.transform.localScale = Vector3.Lerp(deckPulseContainer.transform.localScale,
				Vector3.one * deckContainerScaler, Time.deltaTime * 12);
		}

		// While potion creation runs, the mounted potion's fill is eased toward the
		// revealed-letter ratio, and its position and rotation drift slowly toward SlowLoop's
		// random targets.
		if (isPotionCreationActive)
		{
			if (currentPotionMounted)
			{
				if (currentPotionMounted.potionRend)
				{
					if (targetPotion != null)
					{
						myGameManager.myInventory.UpdatePotionDisplay(currentPotionMounted, targetPotion, false);
					}
				}

				currentPotionMounted.transform.localPosition = Vector3.Lerp(currentPotionMounted.transform.localPosition,
					potionOffset,
					Time.deltaTime * 1);

				currentPotionMounted.transform.rotation = Quaternion.Lerp(currentPotionMounted.transform.rotation,
					Quaternion.Euler(potionRotOffset),
					Time.deltaTime * .2f);

				if (myGameManager.myInventory.isIngredientPotionMode)
				{
					currentPotionMounted.transform.localScale =
						Vector3.Lerp(currentPotionMounted.transform.localScale, Vector3.one * .35f, Time.deltaTime * 15);
				}
				else
				{
					currentPotionMounted.transform.localScale =
						Vector3.Lerp(currentPotionMounted.transform.localScale, Vector3.one * 0f, Time.deltaTime * 15);
				}
			}
		}
	}

	/// <summary>
	/// Shows the confirmed icon and "deck created" text once the hand holds at least maxCalcCount
	/// cards; otherwise shows progress such as "3/5 REQUIRED!" and starts a pulse of the deck
	/// container.
	/// </summary>
	void UpdateCardCount()
	{
		cardCalcDetails = myCardHand.Count;

		if (cardCalcDetails >= maxCalcCount)
		{
			deckConfirmedIcon.gameObject.SetActive(true);
			deckNotConfirmedIcon.gameObject.SetActive(false);

			myGameManager.myMenuManager.cardBottomText.text =
				myGameManager.mySaveManager.ReturnLookup("sentence", "deck created").ToUpper() + "!";
		}
		else
		{
			deckConfirmedIcon.gameObject.SetActive(false);
			deckNotConfirmedIcon.gameObject.SetActive(true);
			myGameManager.myMenuManager.cardBottomText.text = cardCalcDetails + "/"
			                                                                  + maxCalcCount + " " +
			                                                                  myGameManager.mySaveManager.ReturnLookup("word", "required")
				                                                                  .ToUpper() + "!";
			StartCoroutine("PulseDeckContainer");
		}
	}

	/// <summary>
	/// Picks a random rare card to award. Only saved cards not yet collected whose monster card is
	/// marked rare qualify, and each passes a roll with probability rarity/1000, so rarity 50 gives
	/// a 5% chance. One passing card is chosen at random; when none pass, nothing is awarded.
	/// </summary>
	public void GiftRareCard()
	{
		print("starting gifting rare card!");
		//build list of rare cards
		List<CollectableItem> rareCards = new();
		foreach (CollectableItem card in myGameManager.mySaveManager.savedCardLookup)
		{
			//process savedCards
			if (!card.hasCollected)
			{
				//for uncollected cards
				foreach (MiniGameManager.MonsterCards monsterCard in myGameManager.myMiniGameManager.allMonsterCards)
				{
					//process all monster cards
					if (monsterCard.detectionName == card.collectableDetectionName && monsterCard.isRare)
					{
						//monster card has been catgorized as rare!
						//check for random factor
						if (Random.Range(0, 1000) < monsterCard.rarity)
						{
							print(monsterCard.detectionName + " passed random check");
							rareCards.Add(card);
							break;
						}
					}
				}
			}
		}

		//get random card to gift!
		if (rareCards.Count > 0)
		{
			print("processing rare card gifting!");
			//choose random card now!
			string cardName = rareCards[Random.Range(0, rareCards.Count)].collectableDetectionName.ToLower();
			AddCollectable(cardName);
		}
	}

	/// <summary>
	/// Collection starts only while the save manager reports the collectable icon as visible;
	/// otherwise the call has no effect.
	/// </summary>
	public void AddCollectable(string _itemName)
	{
		print("attemping to add collectable: " + _itemName);
		if (myGameManager.mySaveManager.isCollectableIconVisible)
		{
			StartCoroutine(AddCollectableDelayed(_itemName));
		}
	}

	/// <summary>
	/// Finds the item by detection name in any tab, checks the tab's collect flags and its
	/// double-collection rule, then marks it collected, shows a popup for three seconds and
	/// refreshes the card list and advanced states.
	/// </summary>
	private IEnumerator AddCollectableDelayed(string _itemName)
	{
		// Reloading the cards tab first makes its entries match the saved card lookup before the
		// search.
		RebuildShopMonsterCards(false,true);
		print("adding collectable: " + _itemName);
		_itemName = _itemName.ToLower();
		CollectableItem foundItem = null;
		bool isIngredient = false;
		bool doesAllowDouble = false;
		bool isPotion = false;
		bool isQuest = false;
		bool isCard = false;
		bool doesFlagChecksPass = true;
		InventoryScroll processedScroll = null;
		foreach (InventoryScroll invScroll in allInventoryScroll)
		{
			// The break only leaves the inner loop, so when several tabs hold the same name the
			// last tab supplies foundItem and processedScroll, while the category flags of every
			// match stay set.
			foreach (var item in invScroll.allCollectableItems)
			{
				if (item.collectableDetectionName.ToLower() == _itemName)
				{
					if (invScroll.inventoryScrollName.ToLower() == "ingredients")
					{
						isIngredient = true;
					}

					if (invScroll.inventoryScrollName.ToLower() == "potions")
					{
						isPotion = true;
					}

					if (invScroll.inventoryScrollName.ToLower() == "cards")
					{
						isCard = true;
					}

					if (invScroll.inventoryScrollName.ToLower() == "quests")
					{
						isQuest = true;
					}

					processedScroll = invScroll;
					foundItem = item;
					break;
				}
			}
		}

		if (processedScroll != null)
		{
			doesAllowDouble = processedScroll.doesAllowDoubleCollection;

			// Every flag in the tab's collectFlagChecks must pass; an empty list passes, and an
			// item found in no tab also leaves this true.
			foreach (string s in processedScroll.collectFlagChecks)
			{
				if (!myGameManager.mySaveManager.CheckFlag(s))
				{
					doesFlagChecksPass = false;
					break;
				}
			}
		}

		if (!doesFlagChecksPass)
		{
			print("WARNING: cannot collect " + _itemName + " , flag check failed!");
		}

		if (doesFlagChecksPass)
		{
			if (foundItem != null && processedScroll != null)
			{
				print("attempting collect: " + foundItem.collectableDetectionName);
				// Equivalent to "not yet collected, or the tab allows collecting again";
				// ingredients, for example, can be stacked only if their tab allows double
				// collection.
				if ((!foundItem.hasCollected && !doesAllowDouble) || doesAllowDouble)
				{
					print("starting item collection: " + _itemName);
					foundItem.hasCollected = true;
					
					if (isPotion || isQuest || isCard)
					{
						myGameManager.myAudioManager.PlayPoolOrGeneric("collectitempool");
					}

					// Card collection is copied into the saved lookup, because LoadStartCardList
					// takes hasCollected from there on every rebuild and would otherwise drop it.
					if (isCard)
					{
						foreach (var card in myGameManager.mySaveManager.savedCardLookup)
						{
							if (card.collectableDetectionName == foundItem.collectableDetectionName)
							{
								card.hasCollected = true;
							}
						}
					}

					isCollecting = true;
					if (currentCollectablePopup)
					{
						Destroy(currentCollectablePopup.gameObject);
					}

					SpawnCollectableContainer(foundItem.CollectablePrefabName,
						_itemName,
						foundItem.collectableDisplayName,
						processedScroll.collectionContext, "");
					processedScroll.numberOfUnreadMessages++;

					// Ingredients stack in ingredientCount instead of being flagged as new.
					if (isIngredient)
					{
						foundItem.ingredientCount++;
					}
					else
					{
						foundItem.isNewItem = true;
					}

					// Keeps isCollecting true for three seconds so Update shows the popup, then
					// lets it shrink away.
					yield return new WaitForSeconds(3);
					isCollecting = false;
					RebuildShopMonsterCards(false,true);
					UpdateAdvancedItems();
				}
			}
		}
	}

	/// <summary>
	/// Instantiates the first prefab whose name matches _itemName ignoring case, parents it under
	/// the collection container at the top collectable point and starts it at zero scale so Update
	/// can grow it. Cards get their face from the linked monster card; other items get a message
	/// chosen by _context. If no prefab matches, nothing is spawned.
	/// </summary>
	public void SpawnCollectableContainer(string _itemName, string _itemDetectName, string _displayName, string _context,
		string _additionalText)
	{
		foreach (GameObject collectibleItem in myGameManager.myCryptMaster.allCollectablePrefabs)
		{
			if (collectibleItem.name.ToLower() == _itemName.ToLower())
			{
				GameObject newCollectables =
					Instantiate(collectibleItem.gameObject) as GameObject;
				newCollectables.transform.parent = myGameManager.myMenuManager.collectionContainerParent.transform;
				newCollectables.transform.position = myGameManager.myMenuManager.collectableTopWorld.transform.position + collectedItemOffset;
				currentCollectablePopup = newCollectables.GetComponent<CollectableItemIcon>();
				newCollectables.transform.localScale = Vector3.zero;
				newCollectables.transform.rotation = Quaternion.Euler(new Vector3(-72, 0, 0) + currentCollectablePopup.startRot);


				if (currentCollectablePopup.myHighlighter)
				{
					currentCollectablePopup.myHighlighter.enabled = false;
				}

				// The card face and message come from the cards-tab entry whose detection name
				// matches, and the popup hides its tickbox.
				if (currentCollectablePopup.isCard)
				{
					var cardsCollectables = ReturnInventoryScroll("cards");
					foreach (CollectableItem cCollectableItem in cardsCollectables.allCollectableItems)
					{
						if (cCollectableItem.collectableDetectionName.ToLower() == _itemDetectName.ToLower())
						{
							currentCollectablePopup.cardName.text = cCollectableItem.myLinkedMonsterCard.translatedName;
							currentCollectablePopup.cardDesc.text = cCollectableItem.myLinkedMonsterCard.cardEndEffectDesc;
							currentCollectablePopup.cardRend.material.SetTexture("_HeadTexture",
								cCollectableItem.myLinkedMonsterCard.cardTexture);
							currentCollectablePopup.tickboxIcon.SetActive(false);
							myGameManager.myMenuManager.UpdateCollectableText(
								cCollectableItem.myLinkedMonsterCard.translatedName.ToUpper() + " " +
								myGameManager.mySaveManager.ReturnLookup("sentence", "Card Collected"), false);
						}
					}
				}
				else
				{
					// "prompt" shows no message, "potion" a recipe message, "map" a warp message,
					// and any other context a generic collected message.
					if (_context == "prompt")
					{
						//do nothing
					}
					else
					{
						if (_context == "potion")
						{
							myGameManager.myMenuManager.UpdateCollectableText(
								_displayName.ToUpper() + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "Recipe Collected"),
								false);
						}
						else
						{
							if (_context == "map")
							{
								myGameManager.myMenuManager.UpdateCollectableText(
									_displayName.ToUpper() + " " + myGameManager.mySaveManager.ReturnLookup("word", "Warp Discovered"),
									false);
							}
							else
							{
								myGameManager.myMenuManager.UpdateCollectableText(
									_displayName.ToUpper() + " " + myGameManager.mySaveManager.ReturnLookup("word", "Collected"),
									false);
							}
						}
					}
				}

				return;
			}
		}
	}

	/// <summary>
	/// Starts the open or close coroutine unless a previous toggle is still running, mirrors
	/// _isShow into myGameManager.block1234 and clears the tooltips.
	/// </summary>
	public void ActivateShop(bool _isShow)
	{
		if (canActivate)
		{
			StartCoroutine(DelayedActivateShop(_isShow));
			canActivate = false;
			myGameManager.block1234 = _isShow;
			myGameManager.myToolTip.ClearAll();
		}
	}

	/// <summary>
	/// Closing resets unread counts and new markers on every tab and destroys all rows. Opening
	/// shows the containers, reloads the cards tab and builds the list for the tab at
	/// currentShopItemY, so the menu reopens on the tab used last. Everything before the yield runs
	/// in the same frame as ActivateShop.
	/// </summary>
	private IEnumerator DelayedActivateShop(bool _isShow)
	{
		shopUIContainer.SetActive(_isShow);
		myGameManager.myMiniGameManager.isActive = _isShow;
		if (!_isShow)
		{
			foreach (InventoryScroll inventoryScroll in allInventoryScroll)
			{
				inventoryScroll.numberOfUnreadMessages = 0;
				foreach (CollectableItem collectableItem in inventoryScroll.allCollectableItems)
				{
					collectableItem.isNewItem = false;
				}
			}
			ClearList();
		}
		else
		{
			myGameManager.FalseEnterSpell(0f, true);
			// Shows one in-game helper entry and hides another while the menu is open.
			myGameManager.myMenuManager.allIngameMiniJoyHelpers[1].gameObject.SetActive(true);
			myGameManager.myMenuManager.allIngameMiniJoyHelpers[8].gameObject.SetActive(false);
			shopContainer.SetActive(true);
			
			
			RebuildShopMonsterCards(false,true);
			var currentInventory = ReturnInventoryScrollById(currentShopItemY);
			GenerateShop(currentInventory.inventoryScrollName.ToLower(), "inventory");
			myGameManager.myAudioManager.PlayPoolAudio("inventoryOpenPool");
		}

		myGameManager.myBrainController.QuickCloseMiniBrain();
		isShopping = _isShow;
		if (!_isShow)
		{
			shopContainer.SetActive(false);
			shopUIContainer.SetActive(false);
		}

		// The bottom bar and canActivate wait 0.1 seconds, which spaces out consecutive toggles.
		yield return new WaitForSeconds(.1f);
		myGameManager.myMenuManager.ShowBottomBar(_isShow);
		canActivate = true;
	}

	/// <summary>
	/// Builds a renamed copy of each base ingredient, with "dynamic_" prefixed to its detection
	/// name and a display name joined from the bug or fish name lists, then fills the ingredients
	/// tab with the base items followed by the copies. Nothing happens while allPreBugs is empty.
	/// The copies start uncollected with no description.
	/// </summary>
	public void GenerateDyanmicIngredients()
	{
		if (myGameManager.mySaveManager.allPreBugs.Count > 0)
		{

			myGameManager.myInventory.allDynamicIngredients.Clear();
			int increVar = 0;
			foreach (CollectableItem targetIngredient in myGameManager.myInventory.allIngredients)
			{
				//process potion ingredients
				string nameApplied = "";
				string nameAppliedPost = "";


				// Integer division: with 7 ingredients the first 3 take bug names and the other 4
				// take fish names.
				if (increVar < myGameManager.myInventory.allIngredients.Count / 2)
				{
					//assign bugs to first half
					int processedVar = Mathf.Clamp(increVar, 0, myGameManager.mySaveManager.allPreBugs.Count - 1);
					nameApplied = myGameManager.mySaveManager.allPreBugs[processedVar];
					nameAppliedPost = myGameManager.mySaveManager.allPostBugs[processedVar];
				}
				else
				{
					//assign fish to second half
					int processedVar = Mathf.Clamp(increVar, 0, myGameManager.mySaveManager.allPreFish.Count - 1);
					nameApplied = myGameManager.mySaveManager.allPreFish[processedVar];
					nameAppliedPost = myGameManager.mySaveManager.allPostFish[processedVar];
				}

				CollectableItem newCollectable = new CollectableItem();
				newCollectable.collectableDetectionName = "dynamic_" + targetIngredient.collectableDetectionName;
				newCollectable.collectableDisplayName = nameApplied + nameAppliedPost;
				newCollectable.CollectableDescription = "";
				newCollectable.CollectablePrefabName = targetIngredient.CollectablePrefabName;

				allDynamicIngredients.Add(newCollectable);
				increVar++;
			}

			ReturnInventoryScroll("ingredients").allCollectableItems.Clear();
			foreach (CollectableItem ingredient in allIngredients)
			{
				ReturnInventoryScroll("ingredients").allCollectableItems.Add(ingredient);
			}

			foreach (CollectableItem dynamicIngredient in allDynamicIngredients)
			{
				ReturnInventoryScroll("ingredients").allCollectableItems.Add(dynamicIngredient);
			}
		}
	}


	/// <summary>
	/// Returns the monster card's translated name for a case-insensitive match, or the input
	/// unchanged.
	/// </summary>
	public string ReturnMonsterCardName(string _baseName)
	{
		string returnString = _baseName;
		foreach (MiniGameManager.MonsterCards monsterCard in myGameManager.myMiniGameManager.allMonsterCards)
		{
			if (_baseName.ToLower() == monsterCard.detectionName.ToLower())
			{
				returnString = monsterCard.translatedName;
				break;
			}
		}

		return returnString;
	}

	/// <summary>
	/// Returns the matching monster card's tag, or the lowercased input when no card matches;
	/// GenerateShop looks that value up in the card tag list.
	/// </summary>
	public string ReturnMonsterCardTag(string _baseName)
	{
		string returnString = _baseName.ToLower();
		foreach (MiniGameManager.MonsterCards monsterCard in myGameManager.myMiniGameManager.allMonsterCards)
		{
			if (_baseName.ToLower() == monsterCard.detectionName.ToLower())
			{
				returnString = monsterCard.cardTag;
				break;
			}
		}

		return returnString;
	}

	/// <summary>
	/// Rebuilds the cards tab from the monster card list in order, adding an entry only for cards
	/// that also appear in the saved card lookup. The first minCardCount monster cards by position
	/// are forced to collected, whatever the save says; the counter advances for every monster
	/// card, including ones with no saved entry. Example: minCardCount 3 forces the cards at
	/// positions 0, 1 and 2.
	/// </summary>
	void LoadStartCardList()
	{
		ReturnInventoryScroll("cards").allCollectableItems.Clear();
		int forceCountAmount = 0;
		foreach (MiniGameManager.MonsterCards monsterCard in myGameManager.myMiniGameManager.allMonsterCards)
		{
			CollectableItem newAttackCard = new CollectableItem();
			foreach (CollectableItem savedCard in myGameManager.mySaveManager.savedCardLookup)
			{
				if (savedCard.collectableDetectionName.ToLower() == monsterCard.detectionName.ToLower())
				{
					newAttackCard.hasCollected = savedCard.hasCollected;
					if (forceCountAmount < myGameManager.myMiniGameManager.minCardCount)
					{
						newAttackCard.hasCollected = true;
					}

					newAttackCard.collectableDetectionName = monsterCard.detectionName;
					newAttackCard.CollectableDescription = "";
					newAttackCard.CollectablePrefabName = "card01";
					newAttackCard.isCastable = true;
					// Card rows toggle in or out of the deck, so their cast label reads "add" and
					// their toggle label "remove".
					newAttackCard.castContext = myGameManager.mySaveManager.ReturnLookup("word", "add");
					newAttackCard.toggleContext = myGameManager.mySaveManager.ReturnLookup("word", "remove");
					newAttackCard.doesCardToggle = true;
					newAttackCard.myLinkedMonsterCard = monsterCard;
					ReturnInventoryScroll("cards").allCollectableItems.Add(newAttackCard);
					break;
				}
			}

			forceCountAmount++;
		}
	}

	/// <summary>
	/// Reloads the cards tab; when _doesRebuild is set it also re-reads the hand from the displayed
	/// rows and optionally saves.
	/// </summary>
	public void RebuildShopMonsterCards(bool _doesRebuild, bool _doesSave)
	{
		LoadStartCardList();
		if (_doesRebuild)
		{
			RebuildCardList(false,_doesSave);
		}
	}

	/// <summary>
	/// Re-reads the hand from ticked rows when card toggles are showing or _forceProcess is set,
	/// then stores its size and optionally saves. Row names are stored lowercase. With no open tab
	/// nothing happens, including the save.
	/// </summary>
	void RebuildCardList(bool _forceProcess, bool _doesSave)
	{
		if (currentInventoryScroll != null)
		{
			if (isShopCardsDisplaying || _forceProcess)
			{

				myCardHand.Clear();
				foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
				{

					if (scrollContainer.myIcon.isTickboxActive)
					{
						myCardHand.Add(scrollContainer.myNameText.ToLower());
					}
				}
			}

			cardCalcDetails = myCardHand.Count;
			if (_doesSave)
			{
				myGameManager.mySaveManager.SaveGameplay(false, false);
			}
		}
	}

	/// <summary>
	/// Returns the first tab whose name matches ignoring case, or null; callers that use the result
	/// directly need the name to exist.
	/// </summary>
	public InventoryScroll ReturnInventoryScroll(string _InvName)
	{
		InventoryScroll returnInv = null;
		foreach (InventoryScroll inventoryScroll in allInventoryScroll)
		{
			if (inventoryScroll.inventoryScrollName.ToLower() == _InvName.ToLower())
			{
				returnInv = inventoryScroll;
				break;
			}
		}

		return returnInv;
	}

	/// <summary>
	/// Returns the tab at position _ID in allInventoryScroll, or null when _ID is outside the list.
	/// </summary>
	InventoryScroll ReturnInventoryScrollById(int _ID)
	{
		InventoryScroll returnInv = null;
		int incre = 0;
		foreach (InventoryScroll inventoryScroll in allInventoryScroll)
		{
			if (_ID == incre)
			{
				returnInv = inventoryScroll;
				break;
			}

			incre++;
		}

		return returnInv;
	}

	/// <summary>
	/// Uses the item behind the selected row, matched by detection name ignoring case, and only if
	/// it has been collected.
	/// </summary>
	public void AttemptItemCast()
	{
		if (currentInventoryScroll != null)
		{
			if (currentInventoryScroll.currentShopContainer != null)
			{
				foreach (CollectableItem collect in currentInventoryScroll.allCollectableItems)
				{
					if (collect.collectableDetectionName.ToLower() ==
					    currentInventoryScroll.currentShopContainer.myNameText.ToLower())
					{
						if (collect.hasCollected)
						{
							ActivateCollectableItem(collect);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs at most one action, in priority order: toggle the card tickbox, warp to the location
	/// (closing the menu first), or run the item's script (closing the menu if the script exists).
	/// Items that are not castable or are blocked during battle do nothing.
	/// </summary>
	void ActivateCollectableItem(CollectableItem _c)
	{
		print("activating collectable item: " + _c.collectableDetectionName);
		if (_c.isCastable && !_c.isBeingBlocked)
		{
			bool isActivated = false;
			if (_c.doesCardToggle && !isActivated)
			{
				ActivateShopCardTickbox();
				myGameManager.myAudioManager.PlayPoolAudio("letterRevealPool");
				isActivated = true;
			}

			if (_c.isWarp && !isActivated)
			{
				myGameManager.myInventory.isShopping = false;
				myGameManager.myInventory.ActivateShop(false);
				myGameManager.myOverworld.CastLocation(_c.collectableDetectionName);
				isActivated = true;
			}

			if (_c.doesRunScriptOnUse && !isActivated)
			{
				CryptmasterScript newScript = myGameManager.myCryptMaster.GetCryptScript(_c.myScript);
				if (newScript)
				{
					myGameManager.myInventory.isShopping = false;
					myGameManager.myInventory.ActivateShop(false);
					myGameManager.myAudioManager.PlayPoolAudio("letterRevealPool");
					print("running script"+newScript.name);
					myGameManager.myCryptMaster.ProcessScript(newScript, true, false);
				}

				isActivated = true;
			}
		}
	}

	/// <summary>
	/// Destroys all rows and builds the list for the tab named _itemType. In potion creation it
	/// first sets the ingredient or potion mode and adds a side button ("exit" for potions, "back"
	/// for ingredients). Rows are ordered new items first, then the rest sorted by display name,
	/// with the side button last; row 0 becomes the selection, and positions, highlights and tabs
	/// refresh at the end.
	/// </summary>
	public void GenerateShop(string _itemType, string _screenState)
	{
		string sideButtonContext = "";
		string changeAmountSideText = "";
		if (_screenState == "potioncreation")
		{
			myGameManager.myMenuManager.ShowBottomBar(true);
			if (_itemType == "potions")
			{
				isIngredientPotionMode = false;
				sideButtonContext = "exit";
				changeAmountSideText = myGameManager.mySaveManager.ReturnLookup("setence", "exit cauldron").ToUpper();
			}
			else
			{
				isIngredientPotionMode = true;
				sideButtonContext = "back";
				changeAmountSideText = myGameManager.mySaveManager.ReturnLookup("word", "back").ToUpper();
			}

			print("is in potioncreation - ingredientpotionmode: " + isIngredientPotionMode);
		}


		// Selection resets to the first row; MoveShop regenerates on every tab change, so
		// switching tabs also returns to the top.
		ClearList();
		currentShopItemX = 0;
		int incre = 0;
		bool allowToShow = true;
		// Every tab refreshes its translated header and its buildable state, which UpdateShopTabs
		// uses to dim tabs whose build flags fail.
		foreach (InventoryScroll invScroll in allInventoryScroll)
		{
			invScroll.inventoryDisplayNameTranslated =
				myGameManager.mySaveManager.ReturnLookup("word", invScroll.inventoryDisplayName);
			invScroll.tabHeaderText.text = invScroll.inventoryDisplayNameTranslated;
			bool doBuildCheck = true;
			foreach (string buildTarget in invScroll.buildFlagChecks)
			{
				if (!myGameManager.mySaveManager.CheckFlag(buildTarget))
				{
					doBuildCheck = false;
					break;
				}
			}
			
			invScroll.isBuildable = doBuildCheck;
		}

		shopContextContainer.SetActive(true);

		// If no tab has that name, the open tab stays as it was and no rows are built, but tabs
		// and positions still refresh.
		var processedInventoryScroll = ReturnInventoryScroll(_itemType);
		if (processedInventoryScroll != null)
		{
			currentInventoryScroll = processedInventoryScroll;
			foreach (string s in processedInventoryScroll.collectFlagChecks)
			{
				if (!myGameManager.mySaveManager.CheckFlag(s))
				{
					allowToShow = false;
					break;
				}
			}
		}

		if (allowToShow)
		{
			if (processedInventoryScroll != null)
			{
				print("starting shop generation");
				//texts
				foreach (var collItem in processedInventoryScroll.allCollectableItems)
				{
					// A warp counts as collected only while some overworld disc has a node with
					// its base name that is revealed, not hidden and not editor-only.
					if (collItem.isWarp)
					{
						collItem.hasCollected = false;
						foreach (OverworldDisc disc in myGameManager.myOverworld.allDiscs)
						{
							foreach (var node in disc.allLocationNodes)
							{
								if (node.myBaseName.ToLower() == collItem.collectableDetectionName.ToLower())
								{
									if (node.hasRevealed && !node.isHidden && !node.isEditorOnly)
									{
										collItem.hasCollected = true;
										break;
									}
								}
							}
						}
					}

					// Flag-gated items are recomputed from their flag on every build; an empty
					// flag string leaves them uncollected.
					if (collItem.doesFlagCheck)
					{
						collItem.hasCollected = false;
						if (collItem.doesFlagCheck)
						{
							if (collItem.flagCheck != "")
							{
								if (myGameManager.mySaveManager.CheckFlag(collItem.flagCheck))
								{
									collItem.hasCollected = true;
								}
							}
						}
					}
				}
			}

			if (processedInventoryScroll != null)
			{
				isShopCardsDisplaying = processedInventoryScroll.doesDisplayCardToggles;
				List<CollectableItem> collectedItEMs = new();
				List<CollectableItem> collectedItemsNew = new();
				List<CollectableItem> generatedShopItems = new();
				// The lists ignore uncollected items and skip duplicates. Example: collected items
				// B (new), A and C give rows B, A, C.
				foreach (CollectableItem item in currentInventoryScroll.allCollectableItems)
				{
					if (item.hasCollected)
					{
						if (!collectedItEMs.Contains(item))
						{
							collectedItEMs.Add(item);
						}
					}
				}

				collectedItEMs = collectedItEMs
					.OrderBy(e => e.collectableDisplayName)
					.ToList();

				//also add new items
				foreach (CollectableItem item in currentInventoryScroll.allCollectableItems)
				{
					if (item.hasCollected)
					{
						if (item.isNewItem)
						{
							if (!collectedItemsNew.Contains(item))
							{
								collectedItemsNew.Add(item);
							}
						}
					}
				}

				foreach (CollectableItem item in collectedItemsNew)
				{
					generatedShopItems.Add(item);
				}

				//add sorted list
				foreach (CollectableItem item in collectedItEMs)
				{
					if (!generatedShopItems.Contains(item))
					{
						generatedShopItems.Add(item);
					}
				}
				//Add BACK ITEM



				if (sideButtonContext != "")
				{
					CollectableItem backingItem = new CollectableItem();
					backingItem.collectableDetectionName = sideButtonContext;
					backingItem.castContext = myGameManager.mySaveManager.ReturnLookup("word", sideButtonContext);
					backingItem.collectableDisplayName = myGameManager.mySaveManager.ReturnLookup("sentence", changeAmountSideText);
					backingItem.isBackButton = true;
					backingItem.isNewItem = false;
					backingItem.isCastable = true;
					backingItem.hasCollected = false;
					backingItem.CollectableDescription = "";
					generatedShopItems.Add(backingItem);
				}



				//texts
				foreach (CollectableItem item in generatedShopItems)
				{
					GameObject newItem =
						Instantiate(itemContainerPrefab.gameObject) as GameObject;
					ShopItemContainer tempShopItem = newItem.GetComponent<ShopItemContainer>();
					shopHoriLerp = shopIconScale;
					// Initial placement two rows above the list origin, with zero width until
					// Update eases it open.
					newItem.transform.position = shopItemContainer.transform.position +
					                             new Vector3(0, (incre - 2) * -shopSpacer, 0);
					newItem.transform.SetParent(shopItemContainer.transform, true);
					newItem.transform.localScale = new Vector3(0, 1, 1) * (1 + tempShopItem.addScaler) * shopIconScale;
					tempShopItem.hasRevealed = item.hasCollected;

					// The first row built becomes the tab's current row, matching currentShopItemX
					// = 0.
					if (incre == 0)
					{
						currentInventoryScroll.currentShopContainer = tempShopItem;
					}

					if (item.isBackButton)
					{
						isUsingBackButton = true;
						backingButton = tempShopItem;
					}
					else
					{
						isUsingBackButton = false;
						backingButton = null;
					}

					tempShopItem.myCollectableItem = item;
					RaycastMouse raycastMouse = newItem.GetComponent<RaycastMouse>();
					if (raycastMouse)
					{
						// Stores the row index on the mouse raycast component, so a mouse pick can
						// be mapped to the same index used by currentShopItemX.
						raycastMouse.raycastAdditionalVar = incre.ToString();
					}


					// Only ingredient rows show a quantity; the back button does not.
					if (currentInventoryScroll.inventoryScrollName.ToLower() == "ingredients")
					{
						if (!item.isBackButton)
						{
							tempShopItem.myQuantity.gameObject.SetActive(true);
							tempShopItem.myQuantity.text = item.ingredientCount.ToString();
						}
						else
						{
							tempShopItem.myQuantity.gameObject.SetActive(false);
						}
					}
					else
					{
						tempShopItem.myQuantity.gameObject.SetActive(false);
					}


					tempShopItem.myDescription.text = item.CollectableDescription;
					tempShopItem.myDescText = item.CollectableDescription;
					tempShopItem.myNameText = item.collectableDetectionName.ToUpper();
					tempShopItem.myTranslatedNameText = item.collectableDisplayName;

					if (currentInventoryScroll.inventoryScrollName.ToLower() == "ingredients")
					{
						tempShopItem.myDescription.text = "";
					}

					// Castability depends on the screen: ingredients become "add" actions in
					// potion creation, potions are not castable there, and ingredients cannot be
					// cast in the normal inventory.
					if (currentInventoryScroll.inventoryScrollName.ToLower() == "ingredients" && _screenState == "potioncreation" &&
					    !item.isBackButton)
					{
						item.isCastable = true;
						item.castContext = myGameManager.mySaveManager.ReturnLookup("word", "add");
						tempShopItem.myUseText.text = item.castContext;
						tempShopItem.myUseObj.SetActive(true);
					}

					if (currentInventoryScroll.inventoryScrollName.ToLower() == "potions" && _screenState == "potioncreation" &&
					    !item.isBackButton)
					{
						item.isCastable = false;
						tempShopItem.myUseObj.SetActive(false);
					}

					if (currentInventoryScroll.inventoryScrollName.ToLower() == "ingredients" && _screenState != "potioncreation" &&
					    !item.isBackButton)
					{
						item.isCastable = false;
						item.castContext = myGameManager.mySaveManager.ReturnLookup("word", "add");
						tempShopItem.myUseText.text = "";
						tempShopItem.myUseObj.SetActive(false);
					}


					//default the card info
					CollectableItem currentCard = null;

					// Card rows get a larger collider, their names and descriptions from the saved
					// card lookup, and a damage value from the mini-game manager.
					if (currentInventoryScroll.inventoryScrollName.ToLower() == "cards")
					{
						tempShopItem.myBoxCollider.size = new Vector3(66, 88, 1);
						foreach (var savedCard in myGameManager.mySaveManager.savedCardLookup)
						{
							if (savedCard.collectableDetectionName.ToLower() == item.collectableDetectionName.ToLower())
							{
								currentCard = savedCard;
								string processedName =
									savedCard.CollectableDescription.ToUpper();
								tempShopItem.myName.text = savedCard.collectableDisplayName.ToUpper();
								tempShopItem.myTranslatedNameText = savedCard.collectableDisplayName.ToUpper();
								tempShopItem.myDescription.margin = new Vector4(2.8f, 0, 0, 0);
								tempShopItem.myDescText = processedName;
								tempShopItem.myDescription.text = processedName;

								tempShopItem.cardDamageIcon.SetActive(true);
								tempShopItem.cardDamageText.text =
									myGameManager.myMiniGameManager.ReturnCardDamage(savedCard.collectableDetectionName).ToString();
								break;
							}
						}
					}
					else
					{
						tempShopItem.cardDamageIcon.SetActive(false);
					}

					// yPosition equals the build index, which is what currentShopItemX selects;
					// visibleScale 0 keeps the row flat until Update's visibility test runs.
					tempShopItem.yPosition = incre;
					tempShopItem.visibleScale = 0;

					// Collected items get an icon cloned from the prefab named by
					// CollectablePrefabName; uncollected items show only their display name.
					if (item.hasCollected == true)
					{
						if (item != null && tempShopItem && processedInventoryScroll.inventoryScrollName.ToLower() != "cards")
						{
							tempShopItem.myName.text = item.collectableDisplayName.ToUpper();
						}

						foreach (GameObject collectableItem in myGameManager.myCryptMaster.allCollectablePrefabs)
						{
							if (collectableItem.name.ToLower() == item.CollectablePrefabName.ToLower())
							{
								GameObject newCollectables =
									Instantiate(collectableItem.gameObject) as GameObject;
								tempShopItem.myDisplayIcon = newCollectables;
								newCollectables.transform.parent = tempShopItem.transform;
								newCollectables.transform.position = tempShopItem.myIconMount.transform.position;
								shopHoriLerp = currentShopItemX * shopSpacer + shopSpacer * 2 + (shopSpacer - 4);
								tempShopItem.transform.position = shopItemContainer.transform.position
								                                  + new Vector3(0, shopHoriLerp + incre * -shopSpacer, 0) +
								                                  shopContainerActiveOffset;
								newCollectables.transform.localScale = Vector3.one;
								CollectableItemIcon collVisual = newCollectables.GetComponent<CollectableItemIcon>();
								newCollectables.transform.rotation =
									Quaternion.Euler(new Vector3(-87f, 5,0)+collVisual.startRot);
								if (collVisual)
								{
									if (collVisual.isCard)
									{
										if (currentCard != null && item.myLinkedMonsterCard != null)
										{
											collVisual.cardRend.material.SetTexture("_HeadTexture",
												item.myLinkedMonsterCard.cardTexture);

											collVisual.cardName.text =
												currentCard.collectableDisplayName.ToUpper();
											collVisual.cardDesc.text =
												currentCard.CollectableDescription.ToUpper();
											collVisual.attackText.text = "";
											collVisual.attackIcon.gameObject.SetActive(false);


											//set the tickbox icon
											collVisual.tickboxIcon.gameObject.SetActive(false);

											//get monster card attack effect
											string cardTag = ReturnMonsterCardTag(currentCard.collectableDetectionName.ToLower());
											// The card's tag texture comes from the first card tag
											// whose name equals the tag returned for this card.
											if (cardTag != "")
											{
												foreach (var tt in myGameManager.myMiniGameManager.allCardTags)
												{
													if (tt.cardTagName == cardTag)
													{
														collVisual.tagRend.material.SetTexture("_MainTex",
															tt.cardTagTexture);
														break;
													}
												}
											}
										}
									}

									// The icon's final scale is the tab's iconScale, set just
									// below, replacing this base scale.
									newCollectables.transform.localScale = Vector3.one * collVisual.baseScale;
									tempShopItem.myIcon = collVisual;
									if (tempShopItem.myIcon)
									{
										tempShopItem.myIcon.transform.position =
											tempShopItem.myIconMount.transform.position;
										tempShopItem.myIcon.transform.localScale = Vector3.one * currentInventoryScroll.iconScale;
									}

									// Potion names are coloured per character: revealed letters
									// white and unrevealed letters grey. Example: "Tonic" with t
									// and o revealed shows T and o in white and n, i, c in grey.
									// An icon without a potion renderer returns an empty list, so
									// the name text ends up empty.
									if (currentInventoryScroll.inventoryScrollName.ToLower() == "potions")
									{
										var revealLetterList = UpdatePotionDisplay(collVisual, item, true);
										string processedNameString = tempShopItem.myTranslatedNameText;
										string finalString = "";
										int letterIncre = 0;
										foreach (bool b in revealLetterList)
										{
											if (letterIncre < processedNameString.Length)
											{
												string colorCode = "<color=#ffffff>";
												if (!b)
												{
													colorCode = "<color=#4c4c4c>";
												}

												finalString = finalString + colorCode + processedNameString[letterIncre].ToString();
											}

											letterIncre++;
										}

										tempShopItem.myName.text = finalString;
									}
								}
							}
						}
					}
					else
					{
						tempShopItem.myName.text = item.collectableDisplayName.ToUpper();
					}

					// Rows start at zero scale and Update grows them at their eased speed.
					tempShopItem.transform.localScale = Vector3.zero;
					currentInventoryScroll.allShopContainers.Add(tempShopItem);
					incre++;
				}


				currentShopItemX = 0;

				canShopScroll = true;
				// Reapplies the ticks for cards already in the hand to the new rows.
				if (isShopCardsDisplaying)
				{
					SetupShopTickboxes();
				}

				shopHoriLerp = currentShopItemX * shopSpacer + shopSpacer * 2;
			}
		}
		else
		{
			print("WARNING: cannot build menu list due to flag settings!");
		}

		UpdateShopTabs(true);
		UpdateShopPos();
	}

	/// <summary>
	/// Directions 2 and 3 move the row selection up and down, and 0 and 1 move to the next or
	/// previous tab; with _doesSnap, _dir is the row index itself. The row is clamped to the list,
	/// and the tab to the tab list. A tab change rebuilds the list; otherwise only highlights and
	/// header text refresh.
	/// </summary>
	public void MoveShop(int _dir, bool _doesSnap)
	{
		bool updateGen = false;
		if (!blockShopInput)
		{
			if (currentInventoryScroll != null)
			{
				blockShopInput = true;
				if (!_doesSnap)
				{
					if (_dir == 2)
					{
						currentShopItemX--;
						myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
					}

					if (_dir == 3)
					{
						currentShopItemX++;
						myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
					}

					if (_dir == 0)
					{
						updateGen = true;
						currentShopItemY++;
					}

					if (_dir == 1)
					{
						updateGen = true;
						currentShopItemY--;
					}
				}
				else
				{
					currentShopItemX = _dir;
				}

				// Clamps to zero and then to the last row; with no rows the upper clamp leaves −1.
				if (currentShopItemX < 0)
				{
					currentShopItemX = 0;
				}

				int incre = currentInventoryScroll.allShopContainers.Count - 1;
				if (isUsingBackButton)
				{
					if (backingButton)
					{
						incre = currentInventoryScroll.allShopContainers.Count - 1;
					}
				}

				if (currentShopItemX > incre)
				{
					currentShopItemX = incre;
				}

				// Hitting either end of the tab list cancels the rebuild: pressing 0 on the last
				// tab keeps currentShopItemY and only refreshes positions.
				if (currentShopItemY < 0)
				{
					currentShopItemY = 0;
					updateGen = false;
				}

				if (currentShopItemY > allInventoryScroll.Count - 1)
				{
					currentShopItemY = allInventoryScroll.Count - 1;
					updateGen = false;
				}

				// Input is released before GenerateShop, which does not read this flag.
				blockShopInput = false;
				if (updateGen)
				{
					myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
					var currentInventory = ReturnInventoryScrollById(currentShopItemY);
					GenerateShop(currentInventory.inventoryScrollName.ToLower(), "inventory");
				}
				else
				{
					UpdateShopPos();
					myGameManager.myMenuManager.bottomScroll.MiniOpen();
				}
			}
		}
	}


	/// <summary>
	/// Ticks every row whose name appears in the hand, comparing without case; rows not in the hand
	/// are left unchanged.
	/// </summary>
	void SetupShopTickboxes()
	{
		if (isShopCardsDisplaying)
		{
			if (currentInventoryScroll != null)
			{
				foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
				{
					foreach (string cH in myCardHand)
					{
						if (scrollContainer.myIcon)
						{
							if (scrollContainer.myNameText.ToLower() == cH.ToLower())
							{
								scrollContainer.myIcon.isTickboxActive = true;

								if (scrollContainer.myIcon.isTickboxActive)
								{
									scrollContainer.myIcon.tickboxRend.material.SetTexture("_diffuse", cardTickTexture);
								}
								else
								{
									scrollContainer.myIcon.tickboxRend.material.SetTexture("_diffuse", cardXTexture);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Flips the tick on the selected card row and swaps its texture, then rebuilds the hand from
	/// all rows, saves, and refreshes the header and deck count.
	/// </summary>
	public void ActivateShopCardTickbox()
	{
		if (isShopCardsDisplaying)
		{
			if (currentInventoryScroll != null)
			{
				foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
				{
					if (scrollContainer.yPosition == currentShopItemX)
					{
						if (scrollContainer.myIcon)
						{
							scrollContainer.myIcon.isTickboxActive = !scrollContainer.myIcon.isTickboxActive;

							if (scrollContainer.myIcon.isTickboxActive)
							{
								scrollContainer.myIcon.tickboxRend.material.SetTexture("_diffuse", cardTickTexture);
							}
							else
							{
								scrollContainer.myIcon.tickboxRend.material.SetTexture("_diffuse", cardXTexture);
							}
						}
					}
				}

				RebuildCardList(false, true);
				UpdateShopPos();
			}
		}
	}

	/// <summary>
	/// Briefly enlarges the deck container; Update eases it toward 1.3 and back to 1.
	/// </summary>
	private IEnumerator PulseDeckContainer()
	{
		deckContainerScaler = 1.3f;
		yield return new WaitForSeconds(.2f);
		deckContainerScaler = 1;
	}


	/// <summary>
	/// Highlights the row whose yPosition equals currentShopItemX and makes it the tab's current
	/// row; the back button is highlighted when the selection is the last index.
	/// </summary>
	public void UpdatePotionShop()
	{
		if (currentInventoryScroll != null)
		{
			foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
			{
				if (scrollContainer.yPosition == currentShopItemX)
				{
					currentInventoryScroll.currentShopContainer = scrollContainer;
					scrollContainer.isHighlighted = true;
				}
				else
				{
					scrollContainer.isHighlighted = false;
				}
			}

			if (backingButton && isUsingBackButton)
			{
				if (currentShopItemX == currentInventoryScroll.allShopContainers.Count - 1)
				{
					backingButton.isHighlighted = true;
				}
				else
				{
					backingButton.isHighlighted = false;
				}
			}
		}
	}

	/// <summary>
	/// Updates the header and description for the selected row: revealed rows show translated name
	/// and description, unrevealed rows show the uppercased detection name and no description.
	/// </summary>
	void UpdateShopPos()
	{
		if (currentInventoryScroll != null)
		{
			if (currentInventoryScroll.currentShopContainer != null)
			{
				foreach (ShopItemContainer scrollContainer in currentInventoryScroll.allShopContainers)
				{
					if (scrollContainer)
					{
						if (scrollContainer.yPosition == currentShopItemX)
						{
							currentInventoryScroll.currentShopContainer = scrollContainer;
							if (scrollContainer.hasRevealed)
							{
								myGameManager.myMenuManager.descriptionText.text = scrollContainer.myDescText;
								myGameManager.myMenuManager.headerText.text = scrollContainer.myTranslatedNameText.ToUpper();
							}
							else
							{
								myGameManager.myMenuManager.descriptionText.text = "";
								myGameManager.myMenuManager.headerText.text = scrollContainer.myNameText.ToUpper();
							}


							if (isShopCardsDisplaying)
							{
								UpdateCardCount();
							}

							scrollContainer.isHighlighted = true;
						}
						else
						{
							scrollContainer.isHighlighted = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroys the back button and the rows of every tab, then empties each tab's row list and
	/// clears its current row.
	/// </summary>
	public void ClearList()
	{
		//remove objects
		List<GameObject> allObjs = new List<GameObject>();
		if (isUsingBackButton)
		{
			if (backingButton)
			{
				allObjs.Add(backingButton.gameObject);
				isUsingBackButton = false;
				backingButton = null;
			}
		}

		foreach (InventoryScroll invScroll in allInventoryScroll)
		{
			foreach (ShopItemContainer container in invScroll.allShopContainers)
			{
				if (container)
				{
					allObjs.Add(container.gameObject);
				}
			}

			foreach (GameObject itemObj in allObjs)
			{
				Destroy(itemObj.gameObject);
			}

			invScroll.currentShopContainer = null;
			invScroll.allShopContainers.Clear();
		}
	}

	/// <summary>
	/// Every item whose detection name matches a name list's enemy name gets a random name from
	/// that list and the list's description.
	/// </summary>
	public void UpdateShopNames()
	{
		foreach (InventoryScroll invScroll in allInventoryScroll)
		{
			foreach (CollectableItem item in invScroll.allCollectableItems)
			{
				foreach (SaveManager.NameList nameList in myGameManager.mySaveManager.allNameLists)
				{
					if (item.collectableDetectionName.ToLower() == nameList.enemyName.ToLower())
					{
						item.collectableDisplayName = nameList.allEnemyNames[Random.Range(0, nameList.allEnemyNames.Count)];
						item.CollectableDescription = nameList.description;
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes a row from the open tab and destroys it, then renumbers the remaining rows to their
	/// new indices so selection by currentShopItemX still matches. Example: removing row 2 of 5
	/// turns rows 3 and 4 into 2 and 3.
	/// </summary>
	void RemoveSingle(ShopItemContainer s)
	{
		if (currentInventoryScroll != null)
		{
			List<GameObject> allActiveShopItems = new List<GameObject>();
			bool foundItem = false;
			foreach (ShopItemContainer _shopItem in currentInventoryScroll.allShopContainers)
			{
				if (_shopItem == s)
				{
					allActiveShopItems.Add(s.gameObject);
					foundItem = true;
				}
			}

			if (foundItem)
			{
				currentInventoryScroll.allShopContainers.Remove(s);
				Destroy(s.gameObject);
				for (int i = 0; i < currentInventoryScroll.allShopContainers.Count; i++)
				{
					currentInventoryScroll.allShopContainers[i].yPosition = i;
				}
			}
		}
	}

	/// <summary>
	/// Uses one unit of the ingredient behind the selected row: with a count above 1 it decrements
	/// and keeps the row; with 1 or less it marks the ingredient uncollected, sets the count to 0
	/// and removes the row. Either way the letters of the ingredient's display name are revealed on
	/// the current potion.
	/// </summary>
	public void AddIngredientToPotion()
	{
		if (currentInventoryScroll != null)
		{
			if (currentInventoryScroll.currentShopContainer)
			{
				foreach (CollectableItem collectableItem in ReturnInventoryScroll("ingredients").allCollectableItems)
				{
					if (collectableItem != null)
					{
						if (collectableItem.collectableDetectionName.ToLower() ==
						    currentInventoryScroll.currentShopContainer.myNameText.ToLower())
						{
							if (collectableItem.hasCollected)
							{
								myGameManager.myAudioManager.PlayPoolAudio("potionPourInPool");
								myGameManager.myAudioManager.PlayGenericAudio("PutCreatureInPotion01");
								if (collectableItem.ingredientCount > 1)
								{
									collectableItem.ingredientCount--;
									currentInventoryScroll.currentShopContainer.myQuantity.text =
										collectableItem.ingredientCount.ToString();
									CheckAllRevealedPotionLetters(collectableItem.collectableDisplayName.ToLower());
								}
								else
								{
									collectableItem.hasCollected = false;
									currentInventoryScroll.currentShopContainer.myIcon.gameObject.SetActive(false);
									collectableItem.ingredientCount = 0;
									currentInventoryScroll.currentShopContainer.myQuantity.text = collectableItem.ingredientCount.ToString();
									RemoveSingle(currentInventoryScroll.currentShopContainer);
									CheckAllRevealedPotionLetters(collectableItem.collectableDisplayName.ToLower());
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True when every character of the collected potion's display name, spaces included, is in its
	/// revealed letters, compared in lowercase. Also true when no collected potion has that name.
	/// </summary>
	public bool HasFilledPotion(string _potionName)
	{
		bool hasFilled = true;
		foreach (CollectableItem potionIncre in ReturnInventoryScroll("potions").allCollectableItems)
		{
			if (potionIncre.hasCollected)
			{
				if (potionIncre.collectableDetectionName.ToLower() == _potionName.ToLower())
				{
					string processedName = potionIncre.collectableDisplayName;

					for (int i = 0; i < processedName.Length; i++)
					{
						var letter = processedName[i];
						if (!potionIncre.allRevealedPotionLetters.Contains(letter.ToString().ToLower()))
						{
							hasFilled = false;
							break;
						}
					}
				}
			}
		}

		return hasFilled;
	}

	/// <summary>
	/// From the potions tab's selected row, an unfilled potion becomes the target and the list
	/// switches to ingredients in potion creation mode; a filled one only plays the completion
	/// sound.
	/// </summary>
	public void SelectPotionToFill()
	{
		if (currentInventoryScroll != null)
		{
			var potionInventoryScroll = ReturnInventoryScroll("potions");
			if (potionInventoryScroll != null)
			{
				if (potionInventoryScroll.allCollectableItems.Count > 0)
				{
					if (potionInventoryScroll.currentShopContainer)
					{
						foreach (CollectableItem c in potionInventoryScroll.allCollectableItems)
						{
							if (c.collectableDetectionName.ToLower() ==
							    potionInventoryScroll.currentShopContainer.myNameText.ToLower())
							{
								if (!HasFilledPotion(c.collectableDetectionName))
								{
									SetupTargetPotion(c, currentInventoryScroll.currentShopContainer);
									GenerateShop("ingredients", "potioncreation");
									return;
								}

								{
									myGameManager.myAudioManager.PlayPoolAudio("potionCompletePool");
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the target potion, replaces any mounted potion, shows the potion's name letters and
	/// clones the row's icon onto the crypt master's potion mount on the TextRender layer. It
	/// starts at zero scale, and Update grows it to 0.35 because the ingredients list opens next.
	/// </summary>
	void SetupTargetPotion(CollectableItem c, ShopItemContainer s)
	{
		targetPotion = c;
		if (currentPotionMounted)
		{
			Destroy(currentPotionMounted.gameObject);
			currentPotionMounted = null;
		}

		myGameManager.myTextManager.GenerateItemName(c.collectableDisplayName.ToLower(), true);
		myGameManager.itemContainer.SetActive(true);
		currentPotionName = c.collectableDetectionName.ToLower();
		// An empty string adds no letters but still marks previously revealed letters on the new
		// name and runs the completion check.
		CheckAllRevealedPotionLetters("");
		GameObject newPotion =
			Instantiate(s.myDisplayIcon.gameObject) as GameObject;
		CollectableItemIcon newCollectable = newPotion.GetComponent<CollectableItemIcon>();
		newPotion.transform.SetParent(myGameManager.myCryptMaster.potionMount.transform, false);
		newPotion.transform.position = myGameManager.myCryptMaster.potionMount.transform.position;
		myGameManager.ChangeLayersRecursively(newPotion.transform, "TextRender");
		newPotion.transform.eulerAngles = new Vector3(-70, -88, 80);
		newPotion.transform.localScale = Vector3.one * 0;
		currentPotionMounted = newCollectable;
	}

	/// <summary>
	/// Adds each character of the text, lowercased and without duplicates, to the current potion's
	/// revealed letters; for example, revealed {t, o} plus "moth" adds m and h. Then it marks every
	/// item letter in that set as revealed and checks for completion.
	/// </summary>
	private void CheckAllRevealedPotionLetters(string _optionalRevealText)
	{
		CollectableItem targ = null;
		foreach (CollectableItem p in ReturnInventoryScroll("potions").allCollectableItems)
		{
			if (p.collectableDetectionName.ToLower() == currentPotionName.ToLower())
			{
				print("found" + p.collectableDisplayName);
				targ = p;
				string processedName = _optionalRevealText;

				for (int i = 0; i < processedName.Length; i++)
				{
					var letter = processedName[i];
					if (!p.allRevealedPotionLetters.Contains(letter.ToString().ToLower()))
					{
						p.allRevealedPotionLetters.Add(letter.ToString().ToLower());
					}
				}

				break;
			}
		}

		if (targ != null)
		{
			foreach (var iL in myGameManager.allItemLetters)
			{
				if (targ.allRevealedPotionLetters.Contains(iL.myBaseText.ToLower()))
				{
					iL.hasRevealed = true;
					iL.UpdateVisuals();
				}
			}
		}

		CheckPotionComplete();
	}

	/// <summary>
	/// When the current potion's name is fully revealed, destroys the rows, clears the item name,
	/// rebuilds the potions list in potion creation mode and shows a "potion filled" message.
	/// </summary>
	private void CheckPotionComplete()
	{
		print("checking potion completion!");
		foreach (CollectableItem potionIncre in ReturnInventoryScroll("potions").allCollectableItems)
		{
			if (potionIncre.collectableDetectionName.ToLower() == currentPotionName.ToLower())
			{
				if (HasFilledPotion(potionIncre.collectableDetectionName))
				{
					ClearList();
					myGameManager.myAudioManager.PlayPoolAudio("potionCompletePool");
					currentShopItemX = 0;
					myGameManager.myTextManager.ClearItemName();
					GenerateShop("potions", "potioncreation");
					myGameManager.myMenuManager.UpdateCollectableText(
						potionIncre.collectableDisplayName.ToUpper() + " " +
						myGameManager.mySaveManager.ReturnLookup("sentence", "POTION Filled"),
						false);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Acts only while potioning with the mini-game active. If a crypt script is running, it jumps
	/// to the step named by progressSucessStep, processes the script and hides the potion UI; the
	/// game is saved in both cases.
	/// </summary>
	public void EndPotionCreation()
	{
		if (isPotioning && myGameManager.myMiniGameManager.isActive)
		{
			isPotionActive = false;
			isPotioning = false;
			myGameManager.myMiniGameManager.isActive = false;
			if (myGameManager.myCryptMaster.currentCryptScript != null)
			{
				int incre = 0;
				foreach (var eventStep in myGameManager.myCryptMaster.currentCryptScript.allEventSteps)
				{
					// The step index passed to the crypt master is the position of the first step
					// whose name matches, ignoring case; with no match the potion UI stays
					// visible.
					if (eventStep.stepName.ToLower() == myGameManager.myCryptMaster.currentCryptScript.progressSucessStep.ToLower())
					{
						myGameManager.myCryptMaster.currentCryptScriptStep = incre;
						print("EXIT POTION SUCESS!");
						myGameManager.myCryptMaster.ProcessScript(myGameManager.myCryptMaster.currentCryptScript, false,false);
						myGameManager.myMiniGameManager.isActive = false;
						isPotionActive = false;
						isPotioning = false;
						isPotionCreationActive = false;


						shopContainer.SetActive(false);
						shopContextContainer.SetActive(false);
						myGameManager.HideCharacterBars(false);
						myGameManager.myMenuManager.ShowBottomBar(false);
						foreach (var wispPotCont in allActivePotionsContainers)
						{
							Destroy(wispPotCont.gameObject);
						}

						allActivePotionsContainers.Clear();
						break;
					}

					incre++;
				}
			}

			myGameManager.mySaveManager.SaveGameplay(false, false);
		}
	}

	/// <summary>
	/// Builds one flag per character of the display name, true when that lowercase letter is
	/// revealed, and sets the fill to the name length divided by revealed characters divided by 20.
	/// Example: 10 characters with 5 revealed gives 0.1, all 10 revealed gives 0.05, and none
	/// revealed gives 0.5. Instant mode sets both fill values; otherwise the displayed fill eases
	/// toward the target, clamped to 0–1.
	/// </summary>
	public List<bool> UpdatePotionDisplay(CollectableItemIcon _collIcon, CollectableItem _collItem, bool _isInstant)
	{
		List<bool> returnList = new List<bool>();
		if (_collIcon.potionRend)
		{
			int matchVar = 0;
			float distanceVar = 0;
			string processedName = _collItem.collectableDisplayName;

			for (int i = 0; i < processedName.Length; i++)
			{
				var letter = processedName[i];
				if (_collItem.allRevealedPotionLetters.Contains(letter.ToString().ToLower()))
				{
					matchVar++;
					returnList.Add(true);
				}
				else
				{
					returnList.Add(false);
				}

				distanceVar++;
			}

			if (matchVar == 0)
			{
				matchVar = 0;
				distanceVar = 0;
				_collIcon.potionFillAmount = .5f;
				_collIcon.potionLerpFillAmount = .5f;
			}
			else
			{
				if (_isInstant)
				{
					_collIcon.potionFillAmount = distanceVar / matchVar / 20;
					_collIcon.potionLerpFillAmount = distanceVar / matchVar / 20;
				}
				else
				{
					_collIcon.potionFillAmount = distanceVar / matchVar / 20;
					_collIcon.potionLerpFillAmount =
						Mathf.Clamp(
							Mathf.Lerp(_collIcon.potionLerpFillAmount, _collIcon.potionFillAmount, Time.deltaTime * 2),
							0, 1);
				}
			}

			// Both shader offsets receive the eased fill value.
			_collIcon.potionRend.material.SetFloat("_offset",
				_collIcon.potionLerpFillAmount);
			_collIcon.potionRend.material.SetFloat("_overlayOffset",
				_collIcon.potionLerpFillAmount);
		}

		return returnList;
	}

	/// <summary>
	/// Creates an entry in the named tab and adds it only if no entry there has the same detection
	/// name, compared with case. With a non-empty flag it is flag-gated and collected when the flag
	/// passes; it becomes castable when it is a warp, or when it has a flag and a use context.
	/// </summary>
	public void FillInventoryScroll(string _groupeName, string _baseName, string _displayName, int _optionalCount,
		string _optionalSubText, string _optionalDescription, string _prefabName, string _flagCheckToComplete, bool _isWarp, string _optionalScript, string _optionalUseContext)
	{
		var scroll = ReturnInventoryScroll(_groupeName);
		if (scroll != null)
		{
			Inventory.CollectableItem newWarpCollectable = new Inventory.CollectableItem();
			newWarpCollectable.collectableDetectionName = _baseName;
			newWarpCollectable.collectableDisplayName = _displayName;

			// Set the description
			newWarpCollectable.CollectableDescription = _optionalDescription;

			newWarpCollectable.CollectablePrefabName = _prefabName;

			if (_flagCheckToComplete != "")
			{
				newWarpCollectable.doesFlagCheck = true;
				// The flag name is stored with a fixed prefix, and GenerateShop's later refresh
				// checks the same prefixed string.
				newWarpCollectable.flagCheck = "!ext-null/0/" + _flagCheckToComplete;
				if (_optionalUseContext != "")
				{
					newWarpCollectable.isCastable = true;
				}

				if (myGameManager.mySaveManager.CheckFlag(newWarpCollectable.flagCheck))
				{
					newWarpCollectable.hasCollected = true;
				}
				else
				{
					newWarpCollectable.hasCollected = false;
				}
			}


			if (_optionalScript != "")
			{
				newWarpCollectable.doesRunScriptOnUse = true;
				newWarpCollectable.myScript = _optionalScript;
			}

			newWarpCollectable.isWarp = _isWarp;
			newWarpCollectable.castContext = _optionalUseContext;
			if (_isWarp)
			{
				newWarpCollectable.isCastable = true;
			}


			bool isNew = true;
			foreach (var coll in scroll.allCollectableItems)
			{
				if (coll.collectableDetectionName == newWarpCollectable.collectableDetectionName)
				{
					isNew = false;
					break;
				}
			}

			if (isNew)
			{
				scroll.allCollectableItems.Add(newWarpCollectable);
			}
		}
	}

	/// <summary>
	/// One inventory tab: its identity and header, badge state, flag rules, collectable entries and
	/// the rows currently built for it.
	/// </summary>
	[System.Serializable]
	public class InventoryScroll
	{
		[Header("MAIN")] public string inventoryScrollName;
		public string inventoryDisplayName;
		public string inventoryDisplayNameTranslated;
		/// <summary>
		/// Passed as the context to SpawnCollectableContainer, where "prompt", "potion" and "map"
		/// pick the collection message.
		/// </summary>
		public string collectionContext;
		[Header("TABS")] public MessageCounter myMessageCounter;
		/// <summary>
		/// Incremented once per collection and reset to zero when the menu closes.
		/// </summary>
		public int numberOfUnreadMessages;
		public GameObject tabHeaderObject;
		public TextMeshProUGUI tabHeaderText;
		public GameObject tabIconMountPoint;
		public GameObject myTabIcon;
		public Image myTabImage;
		public bool isBuildable;
		[Header("VARS")]
		public List<string> buildFlagChecks = new();
		/// <summary>
		/// All of these flags must pass both to collect into this tab and to build its list.
		/// </summary>
		public List<string> collectFlagChecks = new();
		public ShopItemContainer currentShopContainer;
		public List<CollectableItem> allCollectableItems = new();
		/// <summary>
		/// Rows built by GenerateShop; after GenerateShop or RemoveSingle each row's yPosition
		/// equals its index here.
		/// </summary>
		public List<ShopItemContainer> allShopContainers = new();
		public bool displayItemCounts;
		public bool doesDisplayCardToggles;
		public bool doesBlockUseButton;
		public float iconScale;
		public float tabScale;
		public bool doesAllowDoubleCollection;
	}

	/// <summary>
	/// One inventory entry; collectableDetectionName is its key, compared in lowercase by most
	/// lookups.
	/// </summary>
	[System.Serializable]
	public class CollectableItem
	{
		public string collectableDetectionName;
		public string collectableDisplayName;
		public string CollectableDescription;
		public string CollectablePrefabName;
		public bool hasCollected;
		public bool isCastable;
		public bool isBeingBlocked;
		/// <summary>
		/// Stack size for ingredients, raised on collection and lowered by AddIngredientToPotion.
		/// </summary>
		[Header("Ingredients")] public int ingredientCount;
		public bool doesCardToggle;

		/// <summary>
		/// Revealed letters as single-character lowercase strings, used for name colouring, fill
		/// amount and completion.
		/// </summary>
		[Header("Potions")] public List<string> allRevealedPotionLetters = new List<string>();
		public string castContext;
		public string toggleContext;
		[Header("Monster Cards")] public MiniGameManager.MonsterCards myLinkedMonsterCard;
		public bool isBackButton;
		public bool isNewItem;

		[Header("Null Flag Check To Show for Hints")] public bool isWarp;
		public bool doesFlagCheck;
		public string flagCheck;
		public bool doesRunScriptOnUse;
		public string myScript;
	}

	/// <summary>
	/// A named integer state that UpdateAdvancedItems recomputes from flags and ReturnAdvancedState
	/// reads by name.
	/// </summary>
	[System.Serializable]
	public class AdvancedItemProperty
	{
		public string propertyName;
		public int actualState;
		public int startState;
		public List<AdvancedItemPropertyLookup> myLookup = new List<AdvancedItemPropertyLookup>();
	}

	/// <summary>
	/// One candidate state, applied when all its flags pass.
	/// </summary>
	[System.Serializable]
	public class AdvancedItemPropertyLookup
	{
		public int targetState;
		public List<string> flagCheck = new List<string>();
	}
}
