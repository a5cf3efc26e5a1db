/*
 * Runs the game's menus and heads-up layer: main-menu navigation and control-scheme choice, the
 * tabbed options menu, the in-game exit and debug menus, credits playback, the swear jar,
 * collection prompts, the ending fader sequence, the compass and the tile minimap. Start maps the
 * five selectors from allJoySelectors by fixed index, hides animated pieces at zero scale and
 * builds the first options tab, and LoadNamesAndLinks fills in translated text from SaveManager
 * lookups. Update branches each frame on GameManager.MainGameState (negative during credits, 0 on
 * the main menu, 1 in game), eases visuals toward targets with Lerp and reads input gated by
 * GameManager.blockRot. Coroutines time the credits, menu reveal and ending effects, while
 * SlowLoop picks new random drift targets each second. The minimap is drawn only after
 * BuildMiniMap sets hasBuiltMiniMap, and ClearMiniMap tears it down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// Almost every method reaches through myGameManager and its managers without a null check, so that
/// reference has to be assigned before Start runs.
/// </summary>
public class MenuManager : MonoBehaviour {


	
	public GameManager myGameManager;
	public List<GameObject> mainMenuContainers = new List<GameObject>();

	/// <summary>
	/// Index of the visible main-menu page: 0 is the start screen with control-scheme icons, 1 the
	/// mode and options row. Update shows the mainMenuContainers entry and fades in the
	/// allMainMenuHeaders entry with this same index.
	/// </summary>
	public int mainMenuState = 0;
	public GameObject mapTopIcon;
	public GameObject collectableTopWorld;
	public GameObject speechEar;
	public GameObject earSubMesh;

	/// <summary>
	/// Fill is set from SaveManager.speechBarScaler as a percentage, and its grey level eases
	/// toward speechBarColor through the private speechBarColorLerp at a rate of 2 per second.
	/// </summary>
	public Image speechBarImage;
	public float speechBarColor;
	private float speechBarColorLerp;

	public Animator collectableAnimator;
	/// <summary>
	/// SlowLoop gives this a new random x and y in -1..1 once a second.
	/// </summary>
	public Vector3 blockerLerpTarg;
	public Canvas gameplayCanvas;
	public Canvas menuCanvas;

	public GameObject mainMenuCanvasController;
	public GameObject tooltipCanvasController;

	/// <summary>
	/// The swear jar's target scale is jarScaler times jarMainScaler: DelayedPulseJar animates
	/// jarScaler (1.2, then 1, then 0), while UpdateTopMenu sets jarMainScaler to 1 or 0 to allow
	/// or suppress the jar.
	/// </summary>
	public float jarScaler = 1f;
	public float jarMainScaler = 1f;

	/// <summary>
	/// Added to the mini key font size of 11, and divided by 15 for mini key text scale and by 9
	/// for minimap scroll scale, so one value enlarges all small text.
	/// </summary>
	public float lowResTextScaleAdder;
	public int xPos;
	public int yPos;
	public TextMeshProUGUI warningMessages;
	/// <summary>
	/// Copied into warningMessages every frame while on the main menu.
	/// </summary>
	public string warningMessage;
	public GameObject joypadWarning;
	public TextMeshProUGUI joypadWarningText;
	public GameObject exitButton;
	public GameObject vrbutton;
	public GameObject tabIcon;
	public GameObject editCanvasObject;
	public TextMeshProUGUI saveText;
	/// <summary>
	/// Set when the ending fader is activated.
	/// </summary>
	public bool blockSpaceSkipOverride;
	public bool isBlockingCameraRotate;
	public GameObject macroContainer;

	/// <summary>
	/// Ending sequence state. ActivateEndFader turns isEndFaderActive on, which makes Update ease
	/// endFader toward endFaderColorLerp, feed cityFader to endFaderMaterial and pose the
	/// CryptMaster head rig.
	/// </summary>
	[Header ("EndFader")]
	public GameObject endFaderContainer;
	public GameObject endFaderMeshLayer;
	public Material endFaderMaterial;
	public bool isEndFaderActive;
	public UnityEngine.UI.Image endFader;
	public Color endFaderColor;
	/// <summary>
	/// Target colour that endFaderColor eases toward at rate 2; the ending methods only change this
	/// target, never the current colour.
	/// </summary>
	public Color endFaderColorLerp;
	public GameObject endingNPCEffect;
	public bool doesMoveEndFader;
	public bool forceShowOrb;
	/// <summary>
	/// 0..1 value eased toward 1 while fadeInEndCity is true and toward 0 otherwise, at
	/// endingFadeSpeed, and written to the material's "_Fade" property.
	/// </summary>
	private float cityFader;
	public bool fadeInEndCity;

	public Vector3 endFaderRigPosition;
	public Vector3 endFaderRigRotation;
	/// <summary>
	/// When true the rig pose used outside the horned king phase is pushed 500 units down.
	/// </summary>
	public bool endingHideOffset;

	public Vector3 hornedKingOffset;
	public Vector3 hornedKingRotation;
	public bool isHornedKingVisible;
	/// <summary>
	/// Rate for the city fade; DelayedPostEnding sets it to 0.3, so a full fade then takes several
	/// seconds.
	/// </summary>
	public float endingFadeSpeed;
	/// <summary>
	/// Eased toward hornedKingAdditionalOffset at a rate of one per second and added to
	/// hornedKingOffset while the horned king is shown.
	/// </summary>
	private Vector3 hornedKingAdditionalOffsetLerp;
	private Vector3 hornedKingAdditionalOffset;

	/// <summary>
	/// The jar's rotation eases toward jarTargRot plus jarRandomRot scaled by jarShaker, so it only
	/// wobbles while jarShaker is nonzero.
	/// </summary>
	[Header ("SwearJar")]
	public GameObject swearJar;
	public TextMeshPro swearJarText;
	/// <summary>
	/// 4 during the five seconds after a pulse and 0 otherwise; multiplies the random rotation from
	/// SlowLoop.
	/// </summary>
	float jarShaker;
	Vector3 jarBaseRot;
	public Vector3 jarTargRot;		
	public Vector3 jarRandomRot;


	/// <summary>
	/// Bottom card area; isBottomActive fades headerText and descriptionText in or out, and Update
	/// forces it off unless shopping, potioning or the brain controller is active.
	/// </summary>
	[Header("Bottom Menu")]
	public TextMeshPro headerText;
	public TextMeshPro descriptionText;
	public GameObject textBottomContainer;
	public bool isBottomActive;
	public GameObject cardBottomPrompt;
	public TextMeshProUGUI cardBottomText;
	public MenuScrollController bottomScroll;
	/// <summary>
	/// Degrees added to the compass ring's facing: it spins by 55 per second when the level's
	/// compassOffset is -1, otherwise it equals compassOffset times 90.
	/// </summary>
	public float compassRotator;

	public GameObject optionsMount;
	public float optionsSpacer;
	[Header("Options Menu")]
	public List<string> barebonesOverrideSpeech = new List<string>();
	public List<string> mainMenuSpeechOptions = new List<string>();
	public List<string> subMenuSpeechOptions = new List<string>();

	public JoypadSelector mainMenuSelector;
	public JoypadSelector mainMenuAdditionalSelector;
	public JoypadSelector optionsSelector;
	public JoypadSelector exitMenuSelector;
	public JoypadSelector debugSelector;
	/// <summary>
	/// Order is fixed by index: 0 additional main-menu row, 1 main menu, 2 exit menu, 3 options, 4
	/// debug. Start and SetupControls read these indices directly.
	/// </summary>
	public List<JoypadSelector> allJoySelectors = new List<JoypadSelector>();

	/// <summary>
	/// Every MiniJoypad passed to ProcessMiniButton is appended here, whether or not a visual
	/// button matched, and nothing in this class removes entries.
	/// </summary>
	public List<MiniJoypad> allProcessedMiniJoys = new List<MiniJoypad>();
	public OptionsList currOptionsList;
	/// <summary>
	/// Index into allOptionsLists of the shown options tab. Tab switching steps past index 3 when
	/// the current platform disallows voice.
	/// </summary>
	public int optionsSubMenu;
	public List<OptionsList> allOptionsLists = new List<OptionsList>();
	public Color deselectedOptionsColor;


	public Image engFlag;
	public Image spaFlag;
	public float iconScaler;


	public List<MainStartIcons> allStartIcons = new List<MainStartIcons>();
	public List<MenuHeader> allMainMenuHeaders = new List<MenuHeader>();

	public List<CreditLogos> allCreditLogos = new List<CreditLogos>();
	[Header("Startup UI")]
	public AudioClip finalLogoAmbientClip;
	public AudioClip cmLaughMenu;

	public int selectedControls;
	public int selectedGameMode;

	public bool isPlayingMenuMusic;

	public bool isOptionsActive;
	public bool isDebugActive;
	/// <summary>
	/// Set when a game is started from the main menu; while true Update skips the main-menu
	/// container animation and all main-menu input.
	/// </summary>
	public bool blockMenuInput;

	public GameObject menuCryptMaster;

	/// <summary>
	/// Resting position of the menu figure, captured in Start; UpdateMenuVisuals raises it here
	/// when the menu is up and sinks it by cmMenuOffset otherwise.
	/// </summary>
	public Vector3 cmMenuStartPos;
	public float cmMenuOffset;

	public Vector3 cryptMasterMenuEyeRot;
	public Vector3 cryptMasterMenuEyeRotLerp;

	/// <summary>
	/// Set by ShowMenuEffects two seconds after the main menu is shown or hidden; it gates the
	/// start icons, header fades and the menu figure's position.
	/// </summary>
	bool cryptmasterMenuIsUp;
	Vector3 menuCameraOffsetLerp;
	Vector3 menuCameraOffset;

	/// <summary>
	/// Snapshot of the twitch settings taken each time an options tab is loaded.
	/// </summary>
	bool oldTwitchOn;
	public string oldOauth;
	public string oldRoom;
	/// <summary>
	/// Number of logos that have finished in the current credits run; skipping is accepted only
	/// from 2, and the skip prompt becomes visible at the same point.
	/// </summary>
	int creditsState;
	/// <summary>
	/// HUD placement flags set each in-game frame by Update and read by UpdateTopMenu and the
	/// collectable animator.
	/// </summary>
	public bool isMapDown;
	public bool isCollectableDown;
	public bool isManaOrbDown;
	float collectableHeightOffset;
	float mapHeightOffset;
	public float mapScaleOffset;
	public float collectableXOffset;
	public float mapXOffset;
	public float optionsOffset;
	public bool isSpeechButtonHeld;
	public GameObject mainMenuContainer;
	public RawImage creditsRend;
	bool didSkipCredits;
	/// <summary>
	/// Seconds left before the start screen shows the exit and VR buttons and accepts the exit and
	/// VR-toggle inputs; DelayedCreditsExit sets it to 4.
	/// </summary>
	public float escapeBlocking;
	public GameObject creditsSkipObject;
	public TextMeshProUGUI creditsSkipText;
	public Color creditsSkipTextTargetColor;

	[Header("Modes Data")]
	public List<string> currentBannedList = new List<string>();
	public List<MenuModes> allGameModes = new List<MenuModes>();
	public List<string> allIngameBannedOptions = new List<string>();
	public List<string> allMenuBannedOptions = new List<string>();
	public List<string> allDemoBannedOptions = new List<string>();
	/// <summary>
	/// MenuBacker groups translated in LoadNamesAndLinks. allModeBackers is enabled or disabled per
	/// platform, and allGameModeBackers entries 0 and 1 carry the keyboard and joypad
	/// recommendation and Begin/Continue labels.
	/// </summary>
	public List<MenuBacker> allExitMenuBackers = new List<MenuBacker>();
	public List<MenuBacker> allGameModeBackers = new List<MenuBacker>();
	public List<MenuBacker> allAdditionalGameModeBackers = new List<MenuBacker>();
	public List<MenuBacker> allModeBackers = new List<MenuBacker>();


	public List<MiniJoypad> allIngameMiniJoyHelpers = new List<MiniJoypad>();
	public List<GamePlatforms> allPlatforms = new List<GamePlatforms>();

	/// <summary>
	/// Index into allGameModes used to pick that mode's banned options.
	/// </summary>
	public int currentGameMode;

	[Header("Platform Data")]
	public int currentPlatform;
	[HideInInspector]
	public MenuBacker add_options;
	/// <summary>
	/// Set by code outside this class.
	/// </summary>
	public int sliderOptionID;

	[Header("Collection Text Container")]
	public GameObject collectionContainerParent;
	public TextMeshPro collectionText;
	public GameObject collectionBacking;
	/// <summary>
	/// Seconds the collection banner stays open; each UpdateCollectableText call adds 2 and Update
	/// subtracts elapsed time.
	/// </summary>
	public float collectionDisplayTime;

	[Header("Build Data")]
	public List<PlatformBuildFiles> allPlatformBuildFiles = new List<PlatformBuildFiles>();
	/// <summary>
	/// Prompts combined into the collection banner; cleared once collectionDisplayTime runs out.
	/// </summary>
	public List<CollectionPrompts> allCollectionPrompts = new List<CollectionPrompts>();


    /// <summary>
    /// Puts the menu into its initial hidden-or-zero state, binds selectors and builds the first
    /// options tab. Elements start at zero scale or offscreen so Update can grow or slide them in.
    /// </summary>
    private void Start()
    {
		// Start fully visible; Update then eases this toward 0 or 1 depending on whether the
		// CryptMaster is active, and UpdateMiniMap multiplies it into the minimap fade.
		scriptMiniMapFader = 1f;
		ShowBottomBar(false);

		this.cmMenuStartPos = this.menuCryptMaster.transform.position;
		// Parks the options container 3000 units to the right. Update deactivates it whenever it
		// is within 15 units of this parking spot, so it starts disabled.
		this.myGameManager.optionsContainer.transform.localPosition = new Vector3(3000f, 0f, 0f);
		// The credits skip prompt starts fully transparent; Update raises its alpha only after two
		// logos have finished.
		this.creditsSkipTextTargetColor = new Color(0.8f, 0.8f, 0.8f, 0f);


		// Saved so the minimap display can ease back here after the macro map is closed.
		defaultMinimapDisplayPosition = minimapDisplayObj.transform.position;

		this.creditsSkipText.color = this.creditsSkipTextTargetColor;
		
		// These indices have to match the inspector order of allJoySelectors; SetupControls
		// repeats the first four assignments.
		mainMenuAdditionalSelector = allJoySelectors[0];
		mainMenuSelector = allJoySelectors[1];
		exitMenuSelector = allJoySelectors[2];
		optionsSelector = allJoySelectors[3];
		debugSelector = allJoySelectors[4];

		// Hides the exit menu's fourth entry and drops it from the selector, so the right arrow,
		// which caps currentMount at Count - 1, only reaches the remaining entries.
		this.exitMenuSelector.allBackers[3].transform.parent.gameObject.SetActive(false);
		this.exitMenuSelector.allBackers.RemoveAt(3);
		this.jarScaler = 0f;
		this.jarShaker = 0f;

		// Builds the first tab with reset position, leaving the options container parked
		// offscreen.
		LoadOptionsSelector(this.allOptionsLists[0], true);
		this.blockMenuInput = false;
		this.swearJar.transform.localScale = Vector3.zero;
		this.collectableTopWorld.transform.localScale = Vector3.zero;
		this.endFader.color = new Color(0f, 0f, 0f, 0f);
		this.myGameManager.compassRing.gameObject.SetActive(false);
		// Enables or disables each mode backer for the current platform before the menu is shown.
		DetectPlatformControlOptions();

		// A start icon is shown only if its iconName appears in the current platform's
		// allControlTypes. Shown icons start at zero scale 250 units below their base position;
		// Update grows and lifts them once the menu figure is up.
		foreach (MenuManager.MainStartIcons myIcon in this.allStartIcons)
		{
			myIcon.iconObj.SetActive(false);
			foreach (string allControlType in this.allPlatforms[currentPlatform].allControlTypes)
			{
				if (allControlType == myIcon.iconName)
				{
					myIcon.iconObj.SetActive(true);
					myIcon.iconObj.transform.localScale = Vector3.zero;
					myIcon.basePos = myIcon.iconObj.transform.position;
					myIcon.iconPos = new Vector3(0f, -250f, 0f);
					myIcon.iconObj.transform.position = myIcon.basePos + myIcon.iconPos;
				}
			}
		}
		// Headers get translated text and start fully transparent with fader 0, so none is visible
		// until Update fades the active one in.
		foreach (MenuManager.MenuHeader myHeader in this.allMainMenuHeaders)
		{
			myHeader.myText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", myHeader.headerText);
			myHeader.myText.color = new Color(1f, 1f, 1f, 0f);
			myHeader.fader = 0f;
		}

		// Every option starts greyed; its use and warning labels are translated through the save
		// manager's "word" and "sentence" tables.
		foreach (MenuManager.OptionsList myOptionLists in this.allOptionsLists)
		{
			foreach (GameOption myGameOptions in myOptionLists.allMenuOptions)
			{
				myGameOptions.myBacker.glowImage.color = new Color(0.3f, 0.3f, 0.3f, 1f);
				myGameOptions.myBacker.myText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				myGameOptions.myBacker.outerText.color = new Color(0.5f, 0.5f, 0.5f, 1f);

				if (myGameOptions.useButton)
				{
					myGameOptions.myUseText.text = this.myGameManager.mySaveManager.ReturnLookup("word", myGameOptions.useText);
				}
				if (myGameOptions.myWarningText)
				{
					myGameOptions.myWarningText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", myGameOptions.warningText);
				}
			}
		}

		// SlowLoop first runs one second after Start and then every second, refreshing the random
		// drift targets.
		base.InvokeRepeating("SlowLoop", 1f, 1f);
	}

	/// <summary>
	/// Applies translated descriptions, slider words and top-header names to all options, processes
	/// sliders once, and translates every selector backer and credit text. It reads SaveManager
	/// lookups at call time, so calling it again after a language change refreshes the displayed
	/// text.
	/// </summary>
	public void LoadNamesAndLinks()
	{
		foreach (MenuManager.OptionsList myOptionLists in this.allOptionsLists)
		{
			foreach (GameOption myGameOptions in myOptionLists.allMenuOptions)
			{
				foreach (SaveManager.OptionsLookup myOption in this.myGameManager.mySaveManager.allOptionsLookup)
				{
					// Case-insensitive match of the lookup's baseName to the option's name; the
					// first match is applied and the inner loop stops.
					if (myOption.baseName.ToLower() == myGameOptions.optionName.ToLower())
					{
                        myGameOptions.myOptionText.text = myOption.description;

						// The back, clear-saves and view-credits entries keep their slider words;
						// every other slider's displayed choices are replaced by the lookup's
						// words in order.
						if (myGameOptions.mySlider && myGameOptions.optionName != "[BACK]" && myGameOptions.optionName != "[CLEARSAVES]" && myGameOptions.optionName != "[VIEWCREDITS]")
						{
							myGameOptions.mySlider.allTranslatedOptions.Clear();
							foreach (string mySelectableOptions in myOption.allOptionsWords)
							{
								myGameOptions.mySlider.allTranslatedOptions.Add(mySelectableOptions);
							}
						}

						// Top-header words are assigned by position: with 5 words and 4 headers
						// the fifth word is ignored, and with 3 words the fourth header keeps its
						// old name.
						if (myGameOptions.optionName == "[TOPHEADER]")
						{
							int counter = 0;
							foreach (string mySelectableOptions in myOption.allOptionsWords)
							{
								if (counter < myGameOptions.allTopHeaders.Count)
								{
									myGameOptions.allTopHeaders[counter].myHeaderName = mySelectableOptions;
									myGameOptions.allTopHeaders[counter].topHeaderText.text = mySelectableOptions.ToUpper();
								}

								counter++;
							}
						}
						break;
					}
				}
			}
		}
		// hasProcessed makes each slider run Process only on the first call, while Select below
		// runs on every call so the visible choice picks up new text.
		foreach (MenuManager.OptionsList myOptionLists in this.allOptionsLists)
		{
			foreach (GameOption myGameOptions in myOptionLists.allMenuOptions)
			{
				if (myGameOptions.mySlider != null && !myGameOptions.hasProcessed)
				{
					myGameOptions.mySlider.myOptions = myGameOptions;
					myGameOptions.mySlider.Process();
				}
				myGameOptions.hasProcessed = true;
			}
			foreach (GameOption myGameOptions in myOptionLists.allMenuOptions)
			{
				myGameOptions.Select();
			}
		}
		// Every backer's label is the "word" translation of its baseName, so changing baseName in
		// the inspector changes the displayed text.
		foreach (JoypadSelector myJoySelectors in allJoySelectors)
		{
			foreach (MenuBacker myBacker in myJoySelectors.allBackers)
			{
				myBacker.Process(this.myGameManager.mySaveManager.ReturnLookup("word", myBacker.baseName), this.myGameManager);
			}
		}
		foreach (MenuBacker myBacker in allExitMenuBackers)
		{
			myBacker.Process(this.myGameManager.mySaveManager.ReturnLookup("word", myBacker.baseName), this.myGameManager);
		}
		foreach (MenuBacker myBacker in allModeBackers)
		{
			myBacker.Process(this.myGameManager.mySaveManager.ReturnLookup("word", myBacker.baseName), this.myGameManager);
		}
		foreach (MenuBacker myBacker in allGameModeBackers)
		{
			myBacker.Process(this.myGameManager.mySaveManager.ReturnLookup("word", myBacker.baseName), this.myGameManager);
		}
		// The text currently on each credit label is used as the lookup key and then overwritten
		// with the result.
		foreach (MenuManager.CreditLogos myLogo in allCreditLogos)
		{
			foreach (TextMeshProUGUI myText in myLogo.allTranslatableText)
			{
				myText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", myText.text);
			}
		}

		// Fixed English keys are looked up in the "sentence" table for the skip prompt and save
		// notice.
		this.creditsSkipText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", "Press Anything to Skip");
		this.saveText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", "SAVE POINT CREATED!");

	}

	/// <summary>
	/// Called once a second; picks new random targets that Update and UpdateMenuVisuals ease
	/// toward, which turns each one-second jump into a slow drift.
	/// </summary>
	void SlowLoop()
	{
		this.blockerLerpTarg = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
		// Eye yaw varies within ten degrees either side while roll stays fixed at -72.
		this.cryptMasterMenuEyeRot = new Vector3(0f, Random.Range(-10f, 10f), -72f);
		// Negating Random.Range(-3, 0) gives a z offset between 0 and 3.
		this.menuCameraOffset = new Vector3(0f, 0f, -Random.Range(-3f, 0f));
		// Start icons only get new drift targets on the start screen: up to 0.2 units in x and y
		// and a tenth of that in z.
		if (this.mainMenuState == 0)
		{
			float adder = 0.2f;

			foreach (MenuManager.MainStartIcons myIcon in this.allStartIcons)
			{
				myIcon.subtlePos = new Vector3(Random.Range(-adder, adder), Random.Range(-adder, adder), Random.Range(-adder, adder) / 10f);
			}
		}
		// Unit-range random rotation that only shows when jarShaker is nonzero.
		jarRandomRot = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
	}
	/// <summary>
	/// Update forces isBottomActive back to false every frame unless shopping, potioning or the
	/// brain controller is active, so a true value only holds during those.
	/// </summary>
	public void ShowBottomBar(bool _isShow)
	{
		this.isBottomActive = _isShow;
	}

	/// <summary>
	/// Chooses per tooltip key whether to show keyboard, joypad or speech art for a control scheme,
	/// then hides keys that belong to the other input device. Keys that allow swapping take on the
	/// scheme's device: keyboard and keyboardvoice give keyboard art, joypad and joypadvoice joypad
	/// art, anything else speech. Keys that block swapping keep their own isJoypad and are switched
	/// off when it disagrees with the scheme: an isJoypad key under "keyboardvoice" is hidden, a
	/// keyboard key under "joypad" is hidden. ProcessMiniButton then applies art and text.
	/// </summary>
	public void SetupTooltipMiniJoys(string _controlsType)
	{
		foreach (Tooltip.SubToolTip myToolTips in this.myGameManager.myToolTip.allToolTips)
		{
			foreach (MiniJoypad myMiniJoy in myToolTips.allMiniJoys)
			{

				// Only "voice" turns speech on here; swap-able keys overwrite this below.
				if (_controlsType == "voice")
				{
					myMiniJoy.isSpeech = true;
				}
				else
				{
					myMiniJoy.isSpeech = false;
				}
				if (!myMiniJoy.doesBlockJoyKeySwapping)
				{
					if (_controlsType == "keyboard" || _controlsType == "keyboardvoice")
					{
						myMiniJoy.isJoypad = false;
						myMiniJoy.isSpeech = false;
					}
					else if (_controlsType == "joypad" || _controlsType == "joypadvoice")
					{
						myMiniJoy.isJoypad = true;
						myMiniJoy.isSpeech = false;
					}
					else
					{
						myMiniJoy.isJoypad = false;
						myMiniJoy.isSpeech = true;
					}
				}
				else if ((_controlsType == "voice" && myMiniJoy.isJoypad) || (_controlsType == "keyboard" && myMiniJoy.isJoypad) || (_controlsType == "keyboardvoice" && myMiniJoy.isJoypad) ||
					(_controlsType == "joypad" && !myMiniJoy.isJoypad) || (_controlsType == "joypadvoice" && !myMiniJoy.isJoypad))
				{
					myMiniJoy.gameObject.SetActive(false);
				}
				else
				{
					myMiniJoy.gameObject.SetActive(true);
				}
				ProcessMiniButton(myMiniJoy);
			}
		}
	}
	/// <summary>
	/// Same setup as the tooltip version, but the scheme comes from SaveManager.currentGameModeName
	/// and the device from TestBot.useJoypad instead of a parameter, and no keys are hidden.
	/// </summary>
	public void SetupIngameMiniJoys()
	{

		foreach (MiniJoypad myMiniJoy in this.allIngameMiniJoyHelpers)
		{
			if (this.myGameManager.mySaveManager.currentGameModeName == "voice")
			{
				myMiniJoy.isSpeech = true;
			}
			else
			{
				myMiniJoy.isSpeech = false;
			}
			if (this.myGameManager.myTestBot.useJoypad)
			{
				myMiniJoy.isJoypad = true;
			}
			else
			{
				myMiniJoy.isJoypad = false;
			}

			ProcessMiniButton(myMiniJoy);
		}
	}
	/// <summary>
	/// MainGameState -2 has to be set before the coroutine starts, because DelayedShowCredits uses
	/// it to decide whether to fade and show each logo.
	/// </summary>
	public void ShowCredits()
	{
		this.myGameManager.MainGameState = -2;
		base.StartCoroutine("DelayedShowCredits");
	}


	/// <summary>
	/// Returns from credits to the main menu, or straight into a game when an auto-start flag is
	/// set. It saves options and the game, waits half a second, then either calls Autoplay or shows
	/// the menu, fades in at speed 7 and plays the laugh clip 0.7 seconds later. Started by name
	/// from SkipCredits and DelayedShowCredits.
	/// </summary>
	private IEnumerator DelayedCreditsExit()
	{
		// Stopping by name works because DelayedShowCredits is always started by its string name,
		// so a skip ends the logo sequence mid-wait.
		base.StopCoroutine("DelayedShowCredits");

		// Fader goes fully opaque at once, covering the switch back to menu state 0.
		this.myGameManager.faderAlpha = 1f;
		this.myGameManager.faderAlphaLerp = 1f;
		this.myGameManager.MainGameState = 0;
		this.myGameManager.myAudioManager.myOrchestralVolume = 1f;
		this.myGameManager.myAudioManager.SetMainMenuAudio("menu01");
		this.myGameManager.mySaveManager.isShowingEndCredits = false;

		this.myGameManager.mySaveManager.SaveOptions();

		if (AGSaveLoadManager.Instance)
		{
			AGSaveLoadManager.Instance.SaveGameSync();
		}
		yield return new WaitForSeconds(0.5f);
		this.isPlayingMenuMusic = true;
		// Gives the start screen four seconds before exit and VR inputs are accepted.
		this.escapeBlocking = 4f;
		// After a skip, voice lines from the credits are silenced so they don't play over the
		// menu.
		if (didSkipCredits)
		{
			this.myGameManager.myAudioManager.mainMenuSpeech.volume = 0f;
			foreach (AudioSource myAudio in this.myGameManager.myAudioManager.allVOLayers)
			{
				myAudio.Stop();
			}
		}
		// Auto-start flags bypass the menu; Autoplay is called without clearing saves.
		if (CheckAutoPlay())
		{
			Autoplay(false);
		}
		else if (!CheckAutoPlay())
		{
			ShowMainMenu(true);
			foreach (MenuManager.CreditLogos myLogo in this.allCreditLogos)
			{
				myLogo.logoParentContainer.SetActive(false);
			}
			yield return new WaitForSeconds(1f);
			myGameManager.faderAlpha = 0f;
			myGameManager.fadeSpeed = 7f;
			yield return new WaitForSeconds(0.7f);
			myGameManager.myAudioManager.PlayIntroClipOneShot(cmLaughMenu);
		}
		else
		{
			Autoplay(false);
		}

		myGameManager.ResetVRCameras();
	}

	/// <summary>
	/// True when either auto-start flag is set in the save manager.
	/// </summary>
	public bool CheckAutoPlay()
	{
		bool isCheck = false;
		if (this.myGameManager.mySaveManager.autoStartKeyboard || this.myGameManager.mySaveManager.autoStartJoypad)
		{
			isCheck = true;
		}
		return isCheck;
	}

	/// <summary>
	/// Skip is ignored until two logos have finished. It ends credits state immediately so Update
	/// stops polling for skip input, and hands the rest to DelayedCreditsExit with didSkipCredits
	/// set.
	/// </summary>
	private void SkipCredits()
	{
		if (this.creditsState >= 2)
		{
			this.myGameManager.MainGameState = 0;
			this.myGameManager.faderAlpha = 1f;
			this.myGameManager.faderAlphaLerp = 1f;
			this.didSkipCredits = true;
			base.StartCoroutine("DelayedCreditsExit");
			this.creditsState = 0;
		}
	}

	/// <summary>
	/// Plays each credit logo in turn: show it, optionally fade in, play its ambient clip and start
	/// its movers, wait 1 second, play its voice pool, wait totalFadeInTime, fade out, wait
	/// endWaitTime and hide it. For example totalFadeInTime 3 and endWaitTime 1 give 5 seconds per
	/// logo. Each finished logo increments creditsState.
	/// </summary>
	private IEnumerator DelayedShowCredits()
	{
		bool hasEndedCredits = false;
		if (this.myGameManager.MainGameState == -2)
		{
			myGameManager.faderAlpha = 1f;
			myGameManager.fadeSpeed = 3f;
		}
		this.creditsState = 0;
		this.myGameManager.myAudioManager.myOrchestralVolume = 0f;
		this.mainMenuContainer.SetActive(false);
		this.myGameManager.myAudioManager.SetMainMenuAudio("introAmbientLoop01");
		this.isPlayingMenuMusic = false;
		// theLogos ends up referring to the same list object as allCreditLogos, not a copy.
		List<MenuManager.CreditLogos> theLogos = new List<MenuManager.CreditLogos>();
		theLogos = this.allCreditLogos;
		if (this.myGameManager.mySaveManager)
		{
			foreach (MenuManager.CreditLogos myLogo in theLogos)
			{
				myLogo.logoParentContainer.SetActive(false);
				foreach (LogoMover myMover in myLogo.allMovingElements)
				{
					myMover.doesMove = false;
				}
			}
		}
		if (this.myGameManager.MainGameState == -2)
		{
			myGameManager.faderAlpha = 1f;
			myGameManager.fadeSpeed = 3f;
		}


		this.creditsSkipObject.gameObject.SetActive(false);
		bool hasPlayedIntro = false;
		int creditCounter = 0;
		// During end credits, logos flagged blockShowInEndCredits are skipped; in the ordinary run
		// every logo plays.
		foreach (MenuManager.CreditLogos myLogo in theLogos)
		{
			myGameManager.ResetVRCameras();
			if ((!myLogo.blockShowInEndCredits && this.myGameManager.mySaveManager.isShowingEndCredits) || (!myGameManager.mySaveManager.isShowingEndCredits))
			{
				if (this.myGameManager.MainGameState == -2)
				{
					myLogo.logoParentContainer.SetActive(true);
				}
				// Only the first logo shown resets the orchestral track to -1.
				if (!hasPlayedIntro && creditCounter == 0)
				{
					this.myGameManager.myAudioManager.currentOrchestralMusic = -1;
					hasPlayedIntro = true;
				}
                this.isPlayingMenuMusic = !myLogo.doesMuteAmbient;
                if (this.myGameManager.MainGameState == -2 && myLogo.doesFadeIn)
					{
						this.myGameManager.faderAlpha = 0f;
					}
                if (myLogo.logoAmbientClip)
					{
						this.myGameManager.myAudioManager.PlayIntroClipOneShot(myLogo.logoAmbientClip);
					}
					foreach (LogoMover item in myLogo.allMovingElements)
					{
						item.doesMove = true;
					}
					if (myLogo.doesStartMainMenuMusic)
					{
						this.isPlayingMenuMusic = false;
					}

					yield return new WaitForSeconds(1f);
					// Voice lines play only in the ordinary run, not during end credits, and only
					// for logos with a pool name.
					if (myLogo.logoPool != "" && !this.myGameManager.mySaveManager.isShowingEndCredits)
					{
						AudioClip voiceClip = this.myGameManager.myAudioManager.ReturnPoolAudio(myLogo.logoPool);

						this.myGameManager.myAudioManager.PlayVOClip(voiceClip);

					}
					if (myLogo.doesStartMainMenuMusic)
					{
						this.myGameManager.myAudioManager.SetMainMenuAudio("menu01");
						this.isPlayingMenuMusic = true;
					}
					yield return new WaitForSeconds(myLogo.totalFadeInTime);
					if (this.myGameManager.MainGameState == -2)
					{
						myGameManager.faderAlpha = 1f;
					}
					yield return new WaitForSeconds(myLogo.endWaitTime);
					if (this.myGameManager.MainGameState == -2)
					{
						myLogo.logoParentContainer.SetActive(false);
					}
					this.creditsState += 1;
					creditCounter++;

					// An end-credits run stops at the first logo marked doesEndCredits and an
					// ordinary run at the first marked doesEndShortCredits; either one starts the
					// exit and leaves the loop.
					if (myLogo.doesEndCredits && !hasEndedCredits && this.myGameManager.mySaveManager.isShowingEndCredits || myLogo.doesEndShortCredits && !hasEndedCredits && !myGameManager.mySaveManager.isShowingEndCredits)
					{
						base.StartCoroutine("DelayedCreditsExit");
						hasEndedCredits = true;
						break;
					}
			}
		}
		// If the loop ran out with no end marker and credits are still running, exit anyway; after
		// a skip the state is already 0 and SkipCredits has started the exit.
		if (this.myGameManager.MainGameState == -2 && !hasEndedCredits)
		{
			base.StartCoroutine("DelayedCreditsExit");
			hasEndedCredits = true;
		}

	}

	/// <summary>
	/// Looks an option up by exact name across every options list. break leaves only the inner
	/// loop, so later lists are still searched and a later match replaces an earlier one. When
	/// nothing matches it logs the name and returns the first option of the current tab instead of
	/// null.
	/// </summary>
	public GameOption ReturnGameOption(string _gameOptionName)
	{
		GameOption myContainer = null;

        foreach (MenuManager.OptionsList myOptionLists in this.myGameManager.myMenuManager.allOptionsLists)
		{
			foreach (GameOption myGameOptions in myOptionLists.allMenuOptions)
			{
				if (myGameOptions.optionName == _gameOptionName)
				{
					myContainer = myGameOptions;
					break;
				}
			}
		}
        if (myContainer == null)
		{
            print("CANNOT FIND: " + _gameOptionName);
			myContainer = this.currOptionsList.allMenuOptions[0];
		}
		
		return myContainer;
	}

	/// <summary>
	/// Dresses one mini key for its device. Its description is translated using its current text as
	/// the key and sized 11 plus lowResTextScaleAdder. Each visual button of the current platform
	/// whose name matches case-insensitively is applied in turn: wrong-device buttons hide the key,
	/// speech keys show the quoted spoken word with the backing off, and others get joypad or
	/// keyboard text, facing sprite, colour, text offset and backing. A key with no matching button
	/// keeps its previous look.
	/// </summary>
	public void ProcessMiniButton(MiniJoypad _targMiniKey)
	{
		if (_targMiniKey.myKeyDesc)
		{
			_targMiniKey.myKeyDesc.text = this.myGameManager.mySaveManager.ReturnLookup("minijoy", _targMiniKey.myKeyDesc.text).ToUpper();
			_targMiniKey.myKeyDesc.fontSize = (11f + lowResTextScaleAdder);

		}
		
		foreach (MenuManager.VisualButtons myVisualButtons in this.allPlatforms[currentPlatform].allVisualButtons)
		{
			if (myVisualButtons.buttonName.ToLower() == _targMiniKey.keyName.ToLower())
			{
				if ((_targMiniKey.isJoypad && myVisualButtons.isKeyboardOnly) || (!_targMiniKey.isJoypad && myVisualButtons.isJoypadOnly))
				{
					_targMiniKey.gameObject.SetActive(false);
					break;
				}
				else
				{
					if (_targMiniKey.isSpeech && !myVisualButtons.blockSpeechIcon)
					{
						// The spoken word is translated and upper-cased between the translated
						// left and right quote marks.
						_targMiniKey.mySpeechText.text = this.myGameManager.mySaveManager.ReturnLookup("quote", "leftq01") + this.myGameManager.mySaveManager.ReturnLookup("minijoy", myVisualButtons.speechText).ToUpper() + this.myGameManager.mySaveManager.ReturnLookup("quote", "rightq01");
						_targMiniKey.speechObject.SetActive(true);
						_targMiniKey.myBacking.enabled = false;
					}
					else
					{
						_targMiniKey.myBacking.enabled = true;
						_targMiniKey.speechObject.SetActive(false);
						if (_targMiniKey.isJoypad)
						{
							// Joypad facing text is used as written, while the keyboard branch
							// below translates its facing text through the "minijoy" table.
							_targMiniKey.myText.text = myVisualButtons.joypadOptionalFacingText.ToUpper();
							if (myVisualButtons.joypadOptionalFacingSprite)
							{
								_targMiniKey.forwardSprite.sprite = myVisualButtons.joypadOptionalFacingSprite;
								_targMiniKey.forwardSprite.gameObject.SetActive(true);
							}
							else
							{
								_targMiniKey.forwardSprite.gameObject.SetActive(false);
							}
							if (myVisualButtons.overrideTextColor)
							{
								_targMiniKey.myText.color = myVisualButtons.textColor;
							}
							if (myVisualButtons.overrideTextAnchoredY)
							{
								RectTransform mm = _targMiniKey.myText.GetComponent<RectTransform>();
								mm.anchoredPosition = new Vector2(mm.anchoredPosition.x, myVisualButtons.textAnchoredY);
							}
							_targMiniKey.myBacking.sprite = myVisualButtons.joypadSpriteBacking;
						}
						else
						{
							_targMiniKey.myText.text = this.myGameManager.mySaveManager.ReturnLookup("minijoy", myVisualButtons.optionalFacingText).ToUpper();
							if (myVisualButtons.optionalFacingSprite)
							{
								_targMiniKey.forwardSprite.sprite = myVisualButtons.optionalFacingSprite;
								_targMiniKey.forwardSprite.gameObject.SetActive(true);
							}
							else
							{
								_targMiniKey.forwardSprite.gameObject.SetActive(false);
							}
							if (myVisualButtons.overrideTextColor)
							{
								_targMiniKey.myText.color = myVisualButtons.textColor;
							}
							if (myVisualButtons.overrideTextAnchoredY)
							{
								RectTransform mm = _targMiniKey.myText.GetComponent<RectTransform>();
								mm.anchoredPosition = new Vector2(mm.anchoredPosition.x, myVisualButtons.textAnchoredY);
							}
							_targMiniKey.myBacking.sprite = myVisualButtons.buttonSpriteBacking;
						}
					}
					
					// Text scale is the device's scaler plus 1 plus lowResTextScaleAdder / 15; for
					// example keyboardTextScaler 0.2 with an adder of 3 gives 1.4.
					if (_targMiniKey.isJoypad)
					{
						_targMiniKey.myText.transform.localScale = Vector3.one * (myVisualButtons.joypadTextScaler + 1f + lowResTextScaleAdder / 15f);
					}
					else
					{
						_targMiniKey.myText.transform.localScale = Vector3.one * (myVisualButtons.keyboardTextScaler + 1f + lowResTextScaleAdder / 15f);
					}
					_targMiniKey.orExtra.gameObject.SetActive(_targMiniKey.useOr);
				}
			}
		}
		this.allProcessedMiniJoys.Add(_targMiniKey);
	}

	/// <summary>
	/// Rebuilds currentBannedList from four sources: the current mode, the current platform, either
	/// the in-game list (MainGameState 1) or the menu list, and the demo list when demo mode is on.
	/// Names are lower-cased so Contains matches option names lower-cased the same way; duplicates
	/// do not change the Contains result.
	/// </summary>
	void SetupBannedOptionsLists()
	{
		this.currentBannedList.Clear();
		foreach (string myBannedModes in this.allGameModes[currentGameMode].allBannedOptions)
		{
			this.currentBannedList.Add(myBannedModes.ToLower());
		}
		foreach (string myBannedModes in this.allPlatforms[currentPlatform].allBannedOptions)
		{
			this.currentBannedList.Add(myBannedModes.ToLower());
		}
		if (this.myGameManager.MainGameState == 1)
		{
			foreach (string myBannedModes in this.allIngameBannedOptions)
			{
				this.currentBannedList.Add(myBannedModes.ToLower());
			}
		}
		else
		{
			foreach (string myBannedModes in this.allMenuBannedOptions)
			{
				this.currentBannedList.Add(myBannedModes.ToLower());
			}
		}
		if (this.myGameManager.myTestBot.isInDemoMode)
		{
			foreach (string myBannedModes in this.allDemoBannedOptions)
			{
				this.currentBannedList.Add(myBannedModes.ToLower());
			}
		}
	}
	/// <summary>
	/// Shows one options tab. It hides every option in every list, highlights the matching tab in
	/// each top-header row, then enables only the unbanned options of the target list in order,
	/// adding their backers so optionsSelector.currentMount counts visible options. Each shown
	/// option starts flattened to (0,1,0) and Update scales it back up.
	/// </summary>
	public void LoadOptionsSelector(OptionsList _targOptionsList, bool _doesResetPos)
	{
		this.currOptionsList = _targOptionsList;

		SetupBannedOptionsLists();
		this.optionsSelector.allBackers.Clear();
		this.oldTwitchOn = this.myGameManager.mySaveManager.twitchOn;
		this.oldOauth = this.myGameManager.mySaveManager.twitchOAuth;
		this.oldRoom = this.myGameManager.mySaveManager.twitchRoom;
		// Position of the target list found by reference; a list not in allOptionsLists leaves it
		// equal to the count, so no header is highlighted.
		int targOptionlistPos = 0;
		foreach (OptionsList myOptionlist in this.allOptionsLists)
		{
			if (myOptionlist == _targOptionsList) break;
			targOptionlistPos++;
		}
		foreach (OptionsList myOptionlist in this.allOptionsLists)
		{
			foreach (GameOption myOptions in myOptionlist.allMenuOptions)
			{
				if (myOptions.isTopHeader)
				{
					int headerCounter = 0;
					myOptions.optionYPos = 0;
					foreach (GameOption.TopHeader myTopheader in myOptions.allTopHeaders)
					{
						// The active tab's header is enlarged by 10% with a fully white backing;
						// the others use a dim, partly transparent grey.
						if (headerCounter == targOptionlistPos)
						{
							myTopheader.topHeaderMesh.transform.localScale = Vector3.one * 1.1f;
							myTopheader.backingImage.color = new Color(1f, 1f, 1f, 1f);
						}
						else
						{
							myTopheader.topHeaderMesh.transform.localScale = Vector3.one * 1f;
							myTopheader.backingImage.color = new Color(0.6f, 0.6f, 0.6f, 0.6f);
						}
						myTopheader.topHeaderText.text = this.myGameManager.mySaveManager.ReturnLookup("word", myTopheader.myHeaderName);
						headerCounter++;
					}
					myOptions.myOptionText.gameObject.SetActive(false);
				}
				myOptions.gameObject.SetActive(false);
			}
		}
		int additionalSpacer = 0;
		int additionalYSpacing2 = 0;
		float additionalYSpace = 0f;
		foreach (GameOption myOptions in _targOptionsList.allMenuOptions)
		{
			// Banned options are skipped entirely, so they take no backer slot and no vertical
			// space.
			if (!currentBannedList.Contains(myOptions.optionName.ToLower()))
			{
				this.optionsSelector.allBackers.Add(myOptions.myBacker);

				// optionYPos counts every option in the list, banned or not, unlike the position
				// below, which counts only shown options.
				myOptions.optionYPos = additionalSpacer;

				myOptions.gameObject.SetActive(true);
				myOptions.transform.localScale = new Vector3(0f, 1f, 0f);
				// y starts at 427 and steps optionsSpacer per shown option, plus the
				// additionalYSpacing of shown options above it. With a spacer of 30, the third
				// shown option sits at 427 + 60 plus the first two options' extra spacing.
				myOptions.transform.localPosition = new Vector3(myOptions.startPos.x, ((440f - 13f) + additionalYSpacing2 * this.optionsSpacer) + additionalYSpace, myOptions.startPos.z);
				additionalYSpace += myOptions.additionalYSpacing;
				additionalYSpacing2++;

			}
			
			
			additionalSpacer++;

		}

		// Tab switching passes false so the container stays on screen; opening the menu passes
		// true to park it offscreen first, and Update slides it in.
		if (_doesResetPos)
		{
			this.myGameManager.optionsContainer.transform.localPosition = new Vector3(3000f, this.optionsOffset, 0f);
		}
		this.optionsSelector.Refresh();
	}

	/// <summary>
	/// Puts the cursor on the first visible entry before loading the tab.
	/// </summary>
	public void SetupOptionsMenu(int _targSubMenu, bool _doesResetPos)
	{
		this.optionsSelector.currentMount = 0;
		LoadOptionsSelector(this.allOptionsLists[_targSubMenu], _doesResetPos);
	}

	/// <summary>
	/// The debug panel is the selector's grandparent object; CloseDebug disables the same object.
	/// </summary>
	public void SetupDebugMenu()
	{
		this.debugSelector.currentMount = 0;
		this.debugSelector.Refresh();
		this.debugSelector.transform.parent.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Starts a game straight from auto-start settings: keyboard when autoStartKeyboard is set,
	/// otherwise joypad, in real-time mode with the fader cleared at once.
	/// </summary>
	public void Autoplay(bool _doesClearSaves)
	{
		if (_doesClearSaves)
		{
			this.myGameManager.mySaveManager.ClearAllSaves(true, false, false);
		}
		string controlsType = "keyboard";
		if (!this.myGameManager.mySaveManager.autoStartKeyboard)
		{
			controlsType = "joypad";
		}
		this.SetupControls(controlsType, true);
		
		print("autoplaying with: " + controlsType);

		this.myGameManager.faderAlpha = 0f;
		this.myGameManager.faderAlphaLerp = 0f;
        this.myGameManager.fadeSpeed = 7f;
		this.myGameManager.mySaveManager.turnBased = false;
		this.myGameManager.StartGame();
	}

	/// <summary>
	/// Queues a prompt for the collection banner and adds two seconds of display time, so two quick
	/// pickups keep it open for four seconds. Update lists every queued prompt whose countdownTime
	/// is above zero and clears the queue when display time runs out.
	/// </summary>
	public void UpdateCollectableText(string _colText, bool _isSouls)
	{
		this.collectionDisplayTime += 2f;
		CollectionPrompts myNewPrompts = new CollectionPrompts();
		myNewPrompts.isSouls = _isSouls;
		myNewPrompts.promptText = _colText;
		myNewPrompts.countdownTime = 1f;
		this.allCollectionPrompts.Add(myNewPrompts);
	}

	/// <summary>
	/// Holds the white flash at full for 0.1 seconds and then clears it.
	/// </summary>
	public void FlashWhiteFader()
	{
		base.StartCoroutine("FlashWhiteDelayed");
	}

	private IEnumerator FlashWhiteDelayed()
	{
		this.myGameManager.faderWhite = 1f;
		yield return new WaitForSeconds(0.1f);
		this.myGameManager.faderWhite = 0f;
		yield break;
	}
	/// <summary>
	/// Starts the ending overlay: blocks camera rotation, shows the fader container with the ending
	/// NPC effect and sets the fader target to opaque black. Update's ending block runs from here
	/// on because isEndFaderActive is set.
	/// </summary>
	public void ActivateEndFader(int _endingType)
    {
		this.isBlockingCameraRotate = true;
		this.endFaderContainer.gameObject.SetActive(true);
		this.blockSpaceSkipOverride = true;
		this.isEndFaderActive = true;
		this.myGameManager.myCryptMaster.ShowNPCName(this.endingNPCEffect, true, this.endFaderContainer.gameObject);

		this.endFaderColorLerp = new Color(0f, 0f, 0f, 1f);
		this.myGameManager.myCryptMaster.fadeSpeed = 0f;
	}


	/// <summary>
	/// Runs the first ending reveal: fader target half-transparent white, fader layers start
	/// scrolling, the city fades in and the veil and camera blur are removed.
	/// </summary>
	public void EndingStartEffect()
    {
		base.StartCoroutine(DelayedEndingEffect());
	}
	private IEnumerator DelayedEndingEffect()
    {

		this.endingHideOffset = false;
        this.myGameManager.myMenuManager.endFaderColorLerp = new Color(1f, 1f, 1f, 0.5f);
        this.myGameManager.myMenuManager.doesMoveEndFader = true;
        this.myGameManager.myMenuManager.fadeInEndCity = true;
		myGameManager.DeactivateVeil();
		myGameManager.isCameraBlurring = false;


		yield return new WaitForSeconds(32f);
	}

	/// <summary>
	/// Only changes the target; Update eases the fader to opaque white at rate 2.
	/// </summary>
	public void EndingEndEffect()
    {
		this.myGameManager.myMenuManager.endFaderColorLerp = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// Only changes the target; Update eases the fader to opaque black.
	/// </summary>
	public void EndingEndEffectDarken()
	{
		this.myGameManager.myMenuManager.endFaderColorLerp = new Color(0f, 0f, 0f, 1f);
		print("end darken effect");
	}
	/// <summary>
	/// Runs the horned king reveal over about four seconds through DelayedPostEnding.
	/// </summary>
	public void PostEnding()
    {
		base.StartCoroutine(DelayedPostEnding());
	}
	/// <summary>
	/// Timeline: fade to black under a veil and load the horned king rig; after 1 second hide the
	/// mesh layer, show the king, clear the fader, fade the city out at 0.3 and make him angry with
	/// a 5-unit rise eased in by Update; after another second remove the veil; after two more fade
	/// to black again.
	/// </summary>
	private IEnumerator DelayedPostEnding()
    {
		print("post end effect");
		this.myGameManager.myMenuManager.endFaderColorLerp = new Color(0f, 0f, 0f, 1f);

		this.hornedKingAdditionalOffset = new Vector3(0f, 0f, 0f);
		this.endingFadeSpeed = 0.3f;

		myGameManager.ActivateVeil(0.3f, 0.2f);
		myGameManager.isCameraBlurring = true;
		this.myGameManager.myCryptMaster.LoadRig("hornedking01", false, Vector3.zero);
		yield return new WaitForSeconds(1f);
		this.endFaderMeshLayer.gameObject.SetActive(false);
		this.isHornedKingVisible = true;
		this.myGameManager.myMenuManager.endFaderColorLerp = new Color(0f, 0f, 0f, 0f);
		this.myGameManager.myMenuManager.fadeInEndCity = false;
		this.myGameManager.myCryptMaster.Angry();
		this.hornedKingAdditionalOffset = new Vector3(0f, 5f, 0f);
		yield return new WaitForSeconds(1f);

		myGameManager.DeactivateVeil();
		myGameManager.isCameraBlurring = false;
		yield return new WaitForSeconds(2f);
		this.myGameManager.myMenuManager.endFaderColorLerp = new Color(0f, 0f, 0f, 1f);
	}


	/// <summary>
	/// Moves the player icon to the tile of the current map piece, snapping or moving at 70 units
	/// per second, records the position and may drop a breadcrumb. Update calls it every frame with
	/// false while the minimap is shown, and CloseOptions and BuildMiniMap call it with true.
	/// </summary>
	public void SetMiniMapCharacter(bool _doesSnap)
    {
        foreach (MiniMapTile myMapTile in this.allMiniMapTiles)
		{

			if (myMapTile.myMapPiece &&  myMapTile.myMapPiece == this.myGameManager.myCurrentMapPiece)
			{
				if (_doesSnap)
                {
					this.minimapCharacterIcon.transform.position = myMapTile.transform.position;
					oldPlayerMinimapPos = minimapCharacterIcon.transform.position;
					SpawnBreadCrumbs(minimapCharacterIcon.transform.position);

				}
				else
                {
					this.minimapCharacterIcon.transform.position = Vector3.MoveTowards(this.minimapCharacterIcon.transform.position, myMapTile.transform.position, Time.deltaTime * 70f);
                    oldPlayerMinimapPos = minimapCharacterIcon.transform.position;
					SpawnBreadCrumbs(minimapCharacterIcon.transform.position);
				}
			}
		}
    }
	/// <summary>
	/// Drops a breadcrumb when there are none yet or the icon is more than 13 units from the last
	/// one. Only when a crumb is dropped does every crumb, the new one included, lose 0.07 of its
	/// fade value, which also becomes its alpha; crumbs already at zero or below are deactivated. A
	/// new crumb shows at 0.93, reaches 0.02 after 13 later drops and is deactivated on the 15th;
	/// it stays in allBreadCrumbs until ClearMiniMap destroys it.
	/// </summary>
	void SpawnBreadCrumbs(Vector3 _spawnPos)
	{
		bool hasSpawned = false;
        if (allBreadCrumbs.Count <= 0)
        {
			hasSpawned = true;
		}
        else if (Vector3.Distance(minimapCharacterIcon.transform.position, allBreadCrumbs[allBreadCrumbs.Count -1].breadCrumbObj.transform.position) > 13f)
        {

			hasSpawned = true;
		}

		if (hasSpawned)
        {
			GameObject breadCrumbObj = Instantiate(breadCrumbPrefab);
			BreadCrumbs newBread = new BreadCrumbs();
			newBread.breadCrumbObj = breadCrumbObj;
			breadCrumbObj.transform.SetParent(miniMapContainer.transform);
			// Scatters the crumb up to two units in x and z around the icon.
			breadCrumbObj.transform.position = _spawnPos + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)) * 2f;
			breadCrumbObj.transform.localScale = Vector3.one * 0.125f;
			breadCrumbObj.transform.rotation = minimapCharacterIcon.transform.rotation;

			newBread.destroyTime = 1f;
			newBread.breadCrumbImage = breadCrumbObj.transform.GetComponent<Image>();

			allBreadCrumbs.Add(newBread);
			foreach (MenuManager.BreadCrumbs myBread in allBreadCrumbs)
			{
				if (myBread.destroyTime > 0)
                {
					myBread.destroyTime -= 0.07f;
					myBread.breadCrumbImage.color = new Color(1f, 1f, 1f, myBread.destroyTime);
                }
                else
                {
					myBread.breadCrumbObj.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// Per-frame driver: eases every animated element toward its target and reads menu input for
	/// whichever menus are open. The order matters in places: the bottom bar flag is overridden
	/// before it is read, the options container is disabled near its parking spot before the
	/// options block moves it, and its y is pinned at the very end.
	/// </summary>
	private void Update()
	{
		this.bottomScroll.isOpen = this.isBottomActive;

		if (this.myGameManager)
		{
			// Forces the bottom bar closed unless shopping, potioning or the brain controller is
			// active.
			if (!this.myGameManager.myInventory.isShopping && !this.myGameManager.myInventory.isPotioning && !this.myGameManager.myBrainController.isActive)
			{
				this.isBottomActive = false;
			}
			if (this.myGameManager.myControlManager && this.myGameManager.mySaveManager.doesUseSpeech)
			{
				this.isSpeechButtonHeld = this.myGameManager.myControlManager.SpeechButton();
			}
			if (this.myGameManager.mySaveManager)
			{
				// speechBarScaler is a 0..100 percentage; 150 clamps to a full bar.
				this.speechBarImage.fillAmount = Mathf.Clamp01(this.myGameManager.mySaveManager.speechBarScaler / 100f);
				this.speechBarColorLerp = Mathf.Lerp(this.speechBarColorLerp, this.speechBarColor, Time.deltaTime * 2f);
				this.speechBarImage.color = new Color(this.speechBarColorLerp, this.speechBarColorLerp, this.speechBarColorLerp, 1f);
			}
		}
		// One press toggles dictation: it starts with a cleared preliminary guess when idle,
		// otherwise StartSpeech(false) is called. The flag is cleared so the toggle fires once per
		// poll.
		if (this.isSpeechButtonHeld && this.myGameManager.MainGameState == 1)
		{
			

			if (!this.myGameManager.mySaveManager.isDictationActive)
			{
				this.myGameManager.mySaveManager.prevPrelimSpeechGuess = "";
				this.myGameManager.mySaveManager.StartSpeech(true);
				this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
			}
			else
			{
				this.myGameManager.mySaveManager.StartSpeech(false);
				this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
			}
			this.isSpeechButtonHeld = false;
		}
		this.swearJar.transform.localScale = Vector3.Lerp(this.swearJar.transform.localScale, (Vector3.one * this.jarScaler) * this.jarMainScaler, Time.deltaTime * 12f);
		// Shows only the count above swearJarMinShow, never below zero: a count of 7 with a
		// minimum of 5 shows 2.
		this.swearJarText.text = Mathf.Clamp((this.myGameManager.mySaveManager.swearJarCount - this.myGameManager.mySaveManager.swearJarMinShow), 0, 99999).ToString();
		this.swearJar.transform.rotation = Quaternion.Lerp(this.swearJar.transform.rotation, Quaternion.Euler(this.jarTargRot + (this.jarRandomRot * this.jarShaker)), Time.deltaTime * 4f);

		// All minimap work waits until BuildMiniMap has finished.
		if (hasBuiltMiniMap)
		{
			// The minimap fades out while the CryptMaster is active and back in otherwise;
			// UpdateMiniMap multiplies this into the shader fade.
			if (this.myGameManager.myCryptMaster.isCryptMasterActivated)
			{
				scriptMiniMapFader = Mathf.Lerp(scriptMiniMapFader, 0f, Time.deltaTime * 5f);
			}
			else
			{
				scriptMiniMapFader = Mathf.Lerp(scriptMiniMapFader, 1f, Time.deltaTime * 5f);
			}
			// SetMacroMap is called for the current level before visibility flips, and only when
			// not paused and a level file is loaded.
			if (this.myGameManager.myControlManager.ToggleMacroMapButton() && !this.myGameManager.isIngamePaused("") && this.myGameManager.currentLevelFile)
			{
				myGameManager.myWorldManager.SetMacroMap(myGameManager.currentLevelFile.levelName);
				this.isMacroMapVisible = !this.isMacroMapVisible;
			}

			// While the macro map shows, the minimap shrinks to nothing as it flies to the macro
			// map targetter and the macro container grows to macroMapScale; otherwise both ease
			// back.
			if (this.isMacroMapVisible && myGameManager.myWorldManager.currMacroNode != null && this.myGameManager.currentlyLoadedEnemy == null && !myGameManager.myTextManager.isScrollDisplaying && !myGameManager.myCryptMaster.isCryptMasterActivated)
			{
				this.minimapDisplayObj.transform.position = Vector3.Lerp(this.minimapDisplayObj.transform.position, myGameManager.myWorldManager.macroMapTargetter.transform.position, Time.deltaTime * 11f);
				this.minimapDisplayObj.transform.localScale = Vector3.Lerp(this.minimapDisplayObj.transform.localScale, Vector3.zero, Time.deltaTime * 11f);
				this.macroContainer.transform.localScale = Vector3.Lerp(this.macroContainer.transform.localScale, Vector3.one * macroMapScale, Time.deltaTime * 11f);
                if (myGameManager.myWorldManager.currMacroNode != null && myGameManager.myWorldManager.currMacroNode.macroNodeObj)
                {
					// The marker sits one unit toward negative z from the current macro node.
					this.myGameManager.myWorldManager.macroMapArrow.transform.position = myGameManager.myWorldManager.currMacroNode.macroNodeObj.transform.position + new Vector3(0f, 0f, -1f);
				}

			}
            else
            {
				this.minimapDisplayObj.transform.position = Vector3.Lerp(this.minimapDisplayObj.transform.position, defaultMinimapDisplayPosition, Time.deltaTime * 11f);

				this.minimapDisplayObj.transform.localScale = Vector3.Lerp(this.minimapDisplayObj.transform.localScale, Vector3.one, Time.deltaTime * 11f);
				this.macroContainer.transform.localScale = Vector3.Lerp(this.macroContainer.transform.localScale, Vector3.zero, Time.deltaTime * 11f);

			}

			// The minimap draws only when enabled, not toggled off, with no enemy loaded, no
			// scroll displayed and the CryptMaster inactive; turning off the camera too avoids
			// rendering while hidden.
			if (this.myGameManager.mySaveManager.useMiniMap && !this.myGameManager.mySaveManager.minimapToggle && this.myGameManager.currentlyLoadedEnemy == null && !myGameManager.myTextManager.isScrollDisplaying && !myGameManager.myCryptMaster.isCryptMasterActivated)
			{
				this.miniMapContainer.SetActive(true);
				this.miniMapCamera.enabled = true;
				this.miniMapRenderObject.gameObject.SetActive(true);
				SetMiniMapCharacter(false);
				UpdateMiniMap();
			}
			else
			{
				this.miniMapContainer.SetActive(false);
				this.miniMapCamera.enabled = false;
				this.miniMapRenderObject.gameObject.SetActive(false);
			}
			if (this.myGameManager.mySaveManager)
			{
				// With map rotation off the map stays at minimapRotOffset quarter turns and the
				// player arrow rotates instead, to (lookDirection + minimapRotOffset + 1) * 90
				// degrees scaled per axis by disabledRotateOffset; lookDirection 2 with offset 0
				// gives 270.
				if (!this.myGameManager.mySaveManager.mapRotation)
				{
					this.miniMapRotator.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, (this.minimapRotOffset * 90f)) + minimapRotVectorOffset);

					Vector3 newRot = new Vector3(0f, 0f, (this.myGameManager.lookDirection + minimapRotOffset + 1) * 90f);
					newRot = new Vector3(newRot.x * disabledRotateOffset.x, newRot.y * disabledRotateOffset.y, newRot.z * disabledRotateOffset.z);
					this.minimapCharacterNonRotate.transform.rotation = Quaternion.Lerp(this.minimapCharacterNonRotate.transform.rotation, Quaternion.Euler(newRot), Time.deltaTime * 22f);
				}
				else
				{
					// With map rotation on the map turns toward (lookDirection + minimapRotOffset)
					// * 90 at 350 degrees per second scaled by move and rotate speed, and the
					// arrow stays upright.
					this.miniMapRotator.transform.rotation = Quaternion.RotateTowards(this.miniMapRotator.transform.rotation, Quaternion.Euler(new Vector3(0f, 0f, (this.myGameManager.lookDirection + minimapRotOffset) * 90f) + minimapRotVectorOffset), Time.deltaTime * 350f * this.myGameManager.mySaveManager.actualMoveSpeed * this.myGameManager.mySaveManager.instantRotateSpeed);
					this.minimapCharacterNonRotate.transform.rotation = Quaternion.Euler(Vector3.zero);
				}
			}

			// The minimap camera tracks the player icon in x and y at z 0, plus miniMapOffset.
			this.miniMapCamera.transform.position = new Vector3(minimapCharacterIcon.transform.position.x, minimapCharacterIcon.transform.position.y, 0f) + this.miniMapOffset;
			
			this.minimapCharacterNonRotate.transform.position = this.minimapCharacterIcon.transform.position;
		}
        // Scroll labels are parented to the non-rotating container by BuildMiniMap, so they are
        // repositioned over their tile here each frame.
        foreach (MiniMapTile myTile in this.allMiniMapTiles)
        {
            if (myTile.myScroll.activeInHierarchy)
            {
				myTile.myScroll.transform.position = myTile.transform.position + minimapScrollOffset;
			}
        }



        // Any overlay menu darkens the scene toward 0.75 through the darkener material's "_Fader".
        if (this.myGameManager.myInventory.isShopping || this.myGameManager.myBrainController.isActive || this.isOptionsActive || this.isDebugActive || this.myGameManager.isExitMenuAcitve)
		{
			menuDarkenerFader = Mathf.Lerp(menuDarkenerFader, 0.75f, Time.deltaTime * 2f);
		}
		else
		{
			menuDarkenerFader = Mathf.Lerp(menuDarkenerFader, 0f, Time.deltaTime * 2f);
		}
		menuDarkenerMat.material.SetFloat("_Fader", menuDarkenerFader);

		// While the CryptMaster runs, the tab icon shows only if its script runs in the
		// background; with no current script it is left as is, and when it is not running the icon
		// shows.
		if (this.myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
			if (this.myGameManager.myCryptMaster.currentCryptScript)
			{
				if (this.myGameManager.myCryptMaster.currentCryptScript.doesRunInBackground)
				{
					this.tabIcon.transform.localScale = Vector3.Lerp(this.tabIcon.transform.localScale, Vector3.one *.01f, Time.deltaTime * 12f);
				}
				else
				{
					this.tabIcon.transform.localScale = Vector3.Lerp(this.tabIcon.transform.localScale, Vector3.zero, Time.deltaTime * 12f);
				}
			}
        }
        else
        {
			this.tabIcon.transform.localScale = Vector3.Lerp(this.tabIcon.transform.localScale, Vector3.one * .01f, Time.deltaTime * 12f);
		}


		if (this.isEndFaderActive)
        {
			endFaderColor = Color.Lerp(endFaderColor, endFaderColorLerp, Time.deltaTime * 2f);
			endFader.color = endFaderColor;

			endFaderMaterial.SetFloat("_Fade", cityFader);


			endFaderMaterial.SetFloat("_Fade", cityFader);

			// Offset applied to the rig pose while endingHideOffset is set.
			Vector3 hideOff = Vector3.zero;
			if (endingHideOffset)
            {
				hideOff = new Vector3(0f, -500f, 0f);
            }
			// While the king is shown his head uses hornedKingOffset plus the eased extra offset
			// and a fixed rotation; otherwise it holds the ending rig pose.
			if (myGameManager.myCryptMaster.headController)
            {
				this.hornedKingAdditionalOffsetLerp = Vector3.Lerp(hornedKingAdditionalOffsetLerp, this.hornedKingAdditionalOffset, Time.deltaTime);
				if (isHornedKingVisible)
                {
					this.myGameManager.myCryptMaster.headController.transform.localPosition = hornedKingOffset + hornedKingAdditionalOffsetLerp;
					this.myGameManager.myCryptMaster.headController.transform.eulerAngles = hornedKingRotation;

				}
                else
                {
					this.myGameManager.myCryptMaster.headController.transform.localPosition = endFaderRigPosition + hideOff;
					this.myGameManager.myCryptMaster.headController.transform.eulerAngles = endFaderRigRotation;
				}
			}

			// The mesh layer scrolls left at twice the fader image's speed, 22 against 11 units
			// per second.
			if (doesMoveEndFader)
            {
				this.endFader.transform.position += new Vector3(-11f, 0f, 0f) * Time.deltaTime;
				this.endFaderMeshLayer.transform.position += new Vector3(-22f, 0f, 0f) * Time.deltaTime;
			}
			if (fadeInEndCity)
            {
				cityFader = Mathf.Lerp(cityFader, 1f, Time.deltaTime * endingFadeSpeed);
            }
            else
            {
				cityFader = Mathf.Lerp(cityFader, 0f, Time.deltaTime * endingFadeSpeed);
			}
		}
		// Bottom texts fade toward visible or transparent at rate 5; the card prompt shows only
		// while shopping with shop cards displayed.
		if (this.isBottomActive)
		{
			this.descriptionText.color = Color.Lerp(this.descriptionText.color, new Color(0.7f, 0.7f, 0.7f, 1f), Time.deltaTime * 5f);
			this.headerText.color = Color.Lerp(this.headerText.color, new Color(1f, 1f, 1f, 1f), Time.deltaTime * 5f);
			if (this.myGameManager.myInventory.isShopping)
			{
				this.cardBottomPrompt.gameObject.SetActive(this.myGameManager.myInventory.isShopCardsDisplaying);
			}
			else
			{
				this.cardBottomPrompt.gameObject.SetActive(false);
			}
		}

		else
		{
			this.descriptionText.color = Color.Lerp(this.descriptionText.color, new Color(0.7f, 0.7f, 0.7f, 0f), Time.deltaTime * 5f);
			this.headerText.color = Color.Lerp(this.headerText.color, new Color(1f, 1f, 1f, 0f), Time.deltaTime * 5f);
			this.cardBottomPrompt.gameObject.SetActive(false);
		}
		// Joins queued prompts into one line: item prompts joined by a line break and the
		// translated "and", the last souls prompt appended after another join, ending in "!".
		// Prompts "Key", "Gem" and souls "3 Souls" give "Key<BR> and Gem<BR> and 3 Souls!".
		if (this.collectionDisplayTime > 0f)
		{
			string outputText = "";
			string soulsText = "";
			foreach (MenuManager.CollectionPrompts myPrompts in this.allCollectionPrompts)
			{
				if (myPrompts.countdownTime > 0)
				{
					if (myPrompts.isSouls)
					{
						soulsText = myPrompts.promptText;
					}
					else
					{
						if (outputText != "")
						{
							outputText += "<BR> " + myGameManager.mySaveManager.ReturnLookup("word", "and") + " ";
						}
						
						outputText += myPrompts.promptText;
						
					}
				}
			}
			if (outputText != "" || soulsText != "")
			{
				string newLineOffset = "";
				if (outputText != "" && soulsText != "")
				{
					newLineOffset = "<BR> " + myGameManager.mySaveManager.ReturnLookup("word", "and") + " ";
				}
				collectionText.text = outputText + newLineOffset + soulsText + "!";
			}
			this.collectionDisplayTime -= 1f * Time.deltaTime;
			this.collectionContainerParent.transform.localScale = Vector3.Lerp(this.collectionContainerParent.transform.localScale, Vector3.one, Time.deltaTime * 12f);
		}
		else
		{
			// Once time runs out the queue is cleared and the banner shrinks faster (22) than it
			// grew (12).
			if (this.allCollectionPrompts.Count > 0)
			{
				this.allCollectionPrompts.Clear();
			}
			this.collectionContainerParent.transform.localScale = Vector3.Lerp(this.collectionContainerParent.transform.localScale, Vector3.zero, Time.deltaTime * 22f);
		}
		if (this.myGameManager.MainGameState == 1)
		{
			this.speechEar.SetActive(this.myGameManager.mySaveManager.doesUseSpeech);
			// While a CryptMaster scene, climbing, the editor or the brain controller is active,
			// HUD parts move away: the map lifts, danger letters stop, the mana orb shows only
			// while buying and the collectable only while collecting.
			if (this.myGameManager.myCryptMaster.isCryptMasterActivated || this.myGameManager.myMiniGameManager.isClimbingActive || this.myGameManager.myEditManager.isActive || this.myGameManager.MainGameState != 1 || this.myGameManager.myBrainController.isActive)
			{
				if (this.myGameManager.myInventory.isCollecting)
				{
					this.isCollectableDown = true;
				}
				else
				{
					this.isCollectableDown = false;
				}
				if (this.myGameManager.currentlyLoadedEnemy == null)
				{
					this.isManaOrbDown = false;
					this.mapScaleOffset = 0f;

				}
				if (myGameManager.myBrainController.isActive)
                {
					this.isManaOrbDown = false;
					this.mapScaleOffset = 0f;
				}
				this.myGameManager.myTextManager.dangerLetterMulit = 0f;
				if (this.myGameManager.myInventory.isBuyingStuff)
				{
					this.isManaOrbDown = true;
					this.mapScaleOffset = 0f;
				}
				this.isMapDown = false;
				this.mapScaleOffset = 0f;

			}
			else
			{
				this.myGameManager.myTextManager.dangerLetterMulit = 1f;
				this.mapScaleOffset = 1f;
				if (this.myGameManager.myInventory.isShopping || this.myGameManager.myInventory.isPotioning)
				{
					this.mapScaleOffset = 0f;
				}
				this.isManaOrbDown = true;
				this.isMapDown = true;
				this.isCollectableDown = true;
			}


		}

		this.UpdateTopMenu();
		if (this.collectableAnimator != null && this.myGameManager.mySaveManager.isCollectableIconVisible && isCollectableDown)
		{
			if (this.myGameManager.myInventory.isShopping || this.myGameManager.myInventory.isCollecting)
			{
				this.collectableAnimator.SetBool("Opened", true);
			}
			else
			{
				this.collectableAnimator.SetBool("Opened", false);
			}
		}
		// The options container is disabled while within 15 units of its parking spot and enabled
		// while sliding or shown.
		if (Vector3.Distance(myGameManager.optionsContainer.transform.localPosition, new Vector3(3000f, this.optionsOffset, 0f)) < 15f)
		{
			this.myGameManager.optionsContainer.gameObject.SetActive(false);
		}
		else
		{
			this.myGameManager.optionsContainer.gameObject.SetActive(true);
		}

		// Any key during credits attempts a skip, which SkipCredits ignores until two logos have
		// finished; the prompt fades in from that point.
		if (this.myGameManager.MainGameState <= -1)
		{
			if (this.myGameManager.myControlManager.MenuEnter("menu") || Input.anyKeyDown)
			{
				print("skipping Credits");
				this.SkipCredits();
				this.myGameManager.blockRot = 1f;
			}
			this.creditsSkipObject.gameObject.SetActive(true);
			this.creditsSkipText.color = Color.Lerp(this.creditsSkipText.color, this.creditsSkipTextTargetColor, Time.deltaTime * 3f);
			if (this.creditsState < 2)
			{
				this.creditsSkipTextTargetColor = new Color(0.8f, 0.8f, 0.8f, 0f);
			}
			else
			{
				this.creditsSkipTextTargetColor = new Color(0.8f, 0.8f, 0.8f, 1f);
			}
		}
		if (this.myGameManager.MainGameState <= 0)
		{
			this.speechEar.SetActive(false);
		}
		if (this.myGameManager.MainGameState == 1 && this.myGameManager.hasLoadedIngame)
		{
			this.creditsSkipObject.gameObject.SetActive(false);
			if (!this.myGameManager.myTestBot.hideCanvases)
            {
				this.myGameManager.myCombatManager.hourglassSandPFX.gameObject.SetActive(this.myGameManager.myCombatManager.isHourglassActive);
			}

			if (this.myGameManager.myCombatManager.isHourglassActive && !this.myGameManager.myTestBot.hideCanvases)
			{
				this.myGameManager.myCombatManager.hourglass.transform.localScale = Vector3.Lerp(this.myGameManager.myCombatManager.hourglass.transform.localScale, Vector3.one + this.myGameManager.myCombatManager.hourglassPulseScale, Time.deltaTime * 35f);
			}
			else
			{
				this.myGameManager.myCombatManager.hourglass.transform.localScale = Vector3.Lerp(this.myGameManager.myCombatManager.hourglass.transform.localScale, Vector3.one * 0.0001f, Time.deltaTime * 35f);
			}
			// Exit menu entries: 0 resumes, 1 opens options, 2 quits to the main menu and 3 opens
			// debug; clicks on the named raycast targets do the same. Each action sets blockRot,
			// blocks virtual-keyboard enter and spell start briefly and closes the exit menu so
			// the press is not reused.
			if (this.myGameManager.isExitMenuAcitve)
			{
				if (this.myGameManager.myControlManager.LeftArrow(false, false, "menu"))
				{
					if (this.exitMenuSelector.currentMount > 0)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.exitMenuSelector.currentMount--;
						this.exitMenuSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				if (this.myGameManager.myControlManager.RightArrow(false, false, "menu"))
				{
					if (this.exitMenuSelector.currentMount < this.exitMenuSelector.allBackers.Count - 1)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.exitMenuSelector.currentMount++;
						this.exitMenuSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				// Cancel needs blockRot to have run out, but a click on the cancel target does
				// not.
				if ((this.myGameManager.myControlManager.MenuCancel() && this.myGameManager.blockRot <= 0f) || this.myGameManager.CheckRaycastClick("exitcancel", ""))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.allExitMenuBackers[0].isActive = true;
					this.exitMenuSelector.isActive = false;
				}
				if (this.exitMenuSelector.currentMount == 0 && this.myGameManager.blockRot <= 0f && this.myGameManager.myControlManager.MenuEnter("menu"))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.allExitMenuBackers[0].isActive = true;
					this.exitMenuSelector.isActive = false;
				}
				if (this.myGameManager.CheckRaycastClick("ingameoptions", ""))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.allExitMenuBackers[1].isActive = true;
					this.exitMenuSelector.isActive = false;
					
					// Options are saved externally before the options tab opens with its position
					// reset.
					this.myGameManager.mySaveManager.ExternallySaveOptions();

					this.SetupOptionsMenu(this.optionsSubMenu, true);
					this.myGameManager.blockRot = 1.5f;
					this.isOptionsActive = true;
					this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
				}
				if (this.myGameManager.CheckRaycastClick("debugmenu", ""))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.allExitMenuBackers[1].isActive = true;
					this.exitMenuSelector.isActive = false;
					
					this.SetupDebugMenu();
					this.myGameManager.blockRot = 1.5f;
					this.isDebugActive = true;
					this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
				}
				if (this.exitMenuSelector.currentMount == 1 && this.myGameManager.blockRot <= 0f && this.myGameManager.myControlManager.MenuEnter("menu"))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.allExitMenuBackers[1].isActive = true;
					this.exitMenuSelector.isActive = false;


					
					this.myGameManager.mySaveManager.ExternallySaveOptions();

					this.SetupOptionsMenu(this.optionsSubMenu, true);
					this.myGameManager.blockRot = 1.5f;
					this.isOptionsActive = true;
					this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
				}

				if (this.exitMenuSelector.currentMount == 3 && this.myGameManager.blockRot <= 0f && this.myGameManager.myControlManager.MenuEnter("menu"))
				{
					this.myGameManager.blockRot = 0.5f;
					this.myGameManager.myVirtualKeyboard.blockEnter = 1f;
					this.myGameManager.isBlockingTyping = false;
					this.myGameManager.isExitMenuAcitve = false;
					this.myGameManager.blockSpellStart = 0.3f;
					this.exitMenuSelector.isActive = false;


					this.SetupDebugMenu();
					this.myGameManager.blockRot = 1.5f;
					this.isDebugActive = true;
					this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");


				}

				


				if (this.myGameManager.CheckRaycastClick("exitquit", ""))
				{
					this.myGameManager.blockRot = 0.5f;
					this.allExitMenuBackers[1].isActive = true;
					this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
					this.exitMenuSelector.isActive = false;
					this.myGameManager.ExitToMenu();
				}
				// The quit entry also responds to the escape-menu exit input, not only enter.
				if (this.exitMenuSelector.currentMount == 2 && this.myGameManager.blockRot <= 0f)
				{
					if (this.myGameManager.myControlManager.MenuEnter("menu") || this.myGameManager.myControlManager.ShowMenuExit("escapemenu", "any"))
					{
						this.myGameManager.blockRot = 0.5f;
						this.allExitMenuBackers[2].isActive = true;
						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
						this.exitMenuSelector.isActive = false;
						this.myGameManager.ExitToMenu();
					}
				}
				// The exit menu slides to its start position when open and 3000 units above it
				// when closed.
				this.myGameManager.exitMenu.transform.localPosition = (Vector3)Vector2.Lerp(this.myGameManager.exitMenu.transform.localPosition, this.myGameManager.exitStartPos, Time.deltaTime * 15f);
			}
			else
			{
				this.myGameManager.exitMenu.transform.localPosition = (Vector3)Vector2.Lerp(this.myGameManager.exitMenu.transform.localPosition, this.myGameManager.exitStartPos + new Vector2(0f, 3000f), Time.deltaTime * 15f);
			}

			// Debug entries are stepped one at a time with left and right and four at a time with
			// up and down, clamped to the list: from entry 6, up goes to 2, and down goes to 7
			// when there are 8 entries.
			if (this.isDebugActive)
			{
				if (this.myGameManager.myControlManager.LeftArrow(false, false, "menu"))
				{
					if (this.debugSelector.currentMount > 0)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.debugSelector.currentMount--;
						this.debugSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				if (this.myGameManager.myControlManager.RightArrow(false, false, "menu"))
				{
					if (this.debugSelector.currentMount < this.debugSelector.allBackers.Count - 1)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.debugSelector.currentMount++;
						this.debugSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				if (this.myGameManager.myControlManager.UpArrow(false, false, "menu"))
				{
					if (this.debugSelector.currentMount > 0)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.debugSelector.currentMount = Mathf.Max(this.debugSelector.currentMount - 4, 0);
						debugSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				if (this.myGameManager.myControlManager.DownArrow(false, false, "menu"))
				{
					if (this.debugSelector.currentMount < this.debugSelector.allBackers.Count - 1)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.debugSelector.currentMount = Mathf.Min(this.debugSelector.currentMount + 4, this.debugSelector.allBackers.Count - 1);
						this.debugSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				// Entries 0 to 5 toggle the perf stats object, cycle screen size, cycle dynamic
				// resolution, toggle the FPS text, test face rigs and turn off shadows on every
				// renderer; each closes the debug panel.
				if (this.myGameManager.myControlManager.MenuEnter("menu"))
				{
					if (this.debugSelector.currentMount == 0)
					{
						var perf = FindObjectOfType<AGGamePerfStats>(true);
						perf.gameObject.SetActive(!perf.gameObject.activeSelf);
						this.CloseDebug();
					}
					else if (this.debugSelector.currentMount == 1)
					{
						AGClientPerformance.Instance.CycleScreenSize();
						this.CloseDebug();
					}
					else if (this.debugSelector.currentMount == 2)
					{
						AGClientPerformance.Instance.CycleDynamicResolutionSize();
						this.CloseDebug();
					}
					else if (this.debugSelector.currentMount == 3)
					{
						this.myGameManager.myTestBot.showFPS = !this.myGameManager.myTestBot.showFPS;

						this.myGameManager.fpsText.gameObject.SetActive(this.myGameManager.myTestBot.showFPS);

						this.CloseDebug();
					}
					else if (this.debugSelector.currentMount == 4)
					{
						FindObjectOfType<CryptMaster>().TestFaceRigs();
						this.CloseDebug();
					}
					else if (this.debugSelector.currentMount == 5)
					{
						foreach (Renderer part in FindObjectsOfType<Renderer>())
						{
							part.shadowCastingMode = ShadowCastingMode.Off;
							part.receiveShadows = false;
						}
						this.CloseDebug();
					}
				}
				if (this.myGameManager.myControlManager.BackSpace())
				{
					this.CloseDebug();
				}
			}
		}
		// Start icons grow and drift with their SlowLoop jitter only on the start screen once the
		// menu figure is up; otherwise they shrink and drop 250 units.
		if (this.mainMenuState == 0 && this.myGameManager.MainGameState == 0 && cryptmasterMenuIsUp)
		{
			foreach (MenuManager.MainStartIcons myIcon in this.allStartIcons)
			{
				myIcon.iconScale = Mathf.Lerp(myIcon.iconScale, 1f * this.iconScaler, Time.deltaTime * 5f);
				myIcon.iconPos = Vector3.zero;
				myIcon.subtlePosLerp = Vector3.Lerp(myIcon.subtlePosLerp, myIcon.subtlePos, Time.deltaTime * 0.3f);
				myIcon.iconObj.transform.position = Vector3.Lerp(myIcon.iconObj.transform.position, (myIcon.basePos + myIcon.subtlePosLerp) + myIcon.iconPos, Time.deltaTime * 4f);
				myIcon.iconObj.transform.localScale = Vector3.one * myIcon.iconScale;
			}
		}
		else
		{
			foreach (MenuManager.MainStartIcons myIcon in this.allStartIcons)
			{
				myIcon.iconScale = Mathf.Lerp(myIcon.iconScale, 0f, Time.deltaTime * 3f);
				myIcon.iconPos = new Vector3(0f, -250f, 0f);
				myIcon.iconObj.transform.position = Vector3.Lerp(myIcon.iconObj.transform.position, (myIcon.basePos + myIcon.subtlePosLerp) + myIcon.iconPos, Time.deltaTime * 12f);
				myIcon.iconObj.transform.localScale = Vector3.one * myIcon.iconScale;
			}
		}



		if (this.myGameManager.MainGameState != 1)
		{
			this.UpdateMenuVisuals();
		}
		if (this.myGameManager.MainGameState == 0)
		{
			this.warningMessages.text = this.warningMessage;
			ShowMenuItems(false);
			this.creditsSkipObject.gameObject.SetActive(false);
			this.myGameManager.myAudioManager.currentOrchestralMusic = -1;



			// Clears all saves with F12 only when the test bot's reset flag is on.
			if (this.myGameManager.myTestBot.f12ResetOnMenu && Input.GetKeyDown(KeyCode.F12))
			{
				this.myGameManager.mySaveManager.ClearAllSaves(true, true, true);
			}


			// The header matching mainMenuState fades in at 2 per second once the menu is up, the
			// rest fade out. The clamp lets fader fall to -2, so a header that fully faded out
			// spends a second rising back to 0 before it is visible.
			int headerCounter = 0;
			foreach (MenuManager.MenuHeader myHeader in this.allMainMenuHeaders)
			{
				if (this.mainMenuState == headerCounter && this.cryptmasterMenuIsUp)
				{
					myHeader.fader += 2f * Time.deltaTime;
				}
				else
				{
					myHeader.fader -= 2f * Time.deltaTime;
				}
	            myHeader.fader = Mathf.Clamp(myHeader.fader, -2f, 1f);
				myHeader.myText.color = new Color(1f, 1f, 1f, myHeader.fader);
				headerCounter++;
			}

			if (!this.isOptionsActive && !this.blockMenuInput)
			{
				// The page matching mainMenuState slides to (0, -200) at full scale; the others
				// slide to x 1000 and flatten to (0,1,0).
				for (int i = 0; i < this.mainMenuContainers.Count; i++)
				{
					if (i == this.mainMenuState)
					{
						this.mainMenuContainers[i].transform.localPosition = Vector3.Lerp(this.mainMenuContainers[i].transform.localPosition, new Vector3(0f, -200f, 0f), Time.deltaTime * 11f);
					
					
						this.mainMenuContainers[i].transform.localScale = Vector3.Lerp(this.mainMenuContainers[i].transform.localScale, Vector3.one, Time.deltaTime * 15f);

					}
					else
					{
						this.mainMenuContainers[i].transform.localPosition = Vector3.Lerp(this.mainMenuContainers[i].transform.localPosition, new Vector3(1000f, -200f, 0f), Time.deltaTime * 11f);
						this.mainMenuContainers[i].transform.localScale = Vector3.Lerp(this.mainMenuContainers[i].transform.localScale, new Vector3(0f, 1f, 0f), Time.deltaTime * 15f);
					}
				}

				if (this.mainMenuState == 0)
				{
					// Start-screen input is handled only when no auto-start flag is set;
					// escapeBlocking counts down here and hides the exit and VR buttons until it
					// reaches zero.
					if (!this.myGameManager.mySaveManager.autoStartJoypad && !this.myGameManager.mySaveManager.autoStartKeyboard)
					{
						this.escapeBlocking -= Time.deltaTime;
						if (escapeBlocking < 0f)
						{
							this.exitButton.transform.localScale = Vector3.Lerp(this.exitButton.transform.localScale, Vector3.one, Time.deltaTime * 10f);
							if (!myGameManager.mySaveManager.blockVRLoad)
                            {
								this.vrbutton.transform.localScale = Vector3.Lerp(this.vrbutton.transform.localScale, Vector3.one, Time.deltaTime * 10f);
							}

						}
                        else
                        {
							this.exitButton.transform.localScale = Vector3.Lerp(this.exitButton.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
							if (!myGameManager.mySaveManager.blockVRLoad)
							{
								this.vrbutton.transform.localScale = Vector3.Lerp(this.vrbutton.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
							}

						}
						if (this.myGameManager.mySaveManager)
						{
							vrbutton.SetActive(!myGameManager.mySaveManager.blockVRLoad);
						}
						// Start keys choose the control scheme only when useRewired is on.
						if (this.myGameManager.myTestBot.useRewired)
						{
							if (this.myGameManager.myControlManager.KeyboardStartKey())
							{
								SetupControls("keyboard", true);
								this.myGameManager.blockRot = 1f;

							}
							if (this.myGameManager.myControlManager.JoypadStartKey())
							{
								SetupControls("joypad", true);
								this.myGameManager.blockRot = 1f;
							}
							if (this.myGameManager.myControlManager.ShowMenuExit("exitgame", "any"))
							{
								if (escapeBlocking <= 0f)
								{
                                    myGameManager.QuitGameFromMenu();
								}
							}
							if (this.myGameManager.myControlManager.VRToggleButton())
							{
								if (escapeBlocking <= 0f)
								{
									myGameManager.mySaveManager.doesUseVR = !myGameManager.mySaveManager.doesUseVR;
									myGameManager.mySaveManager.SetBuildFiles(myGameManager.mySaveManager.doesUseVR);
								}
							}
						}
						
					}
				}
				// Mode row entries: 0 goes back via SetupControls("reset"), 1 opens options, 2
				// starts in real-time mode and 3 in turn-based mode. Cancel also goes back.
				if (this.mainMenuState == 1 && !this.isOptionsActive)
				{
					if (this.myGameManager.myControlManager.LeftArrow(false, false, "menu") && this.mainMenuAdditionalSelector.currentMount > 0)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.mainMenuAdditionalSelector.currentMount--;
						this.mainMenuAdditionalSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
					if (this.myGameManager.myControlManager.RightArrow(false, false, "menu") && this.mainMenuAdditionalSelector.currentMount < this.mainMenuAdditionalSelector.allBackers.Count - 1)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.mainMenuAdditionalSelector.currentMount++;
						this.mainMenuAdditionalSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
					if (this.myGameManager.myControlManager.MenuCancel() && this.myGameManager.blockRot <= 0f && this.mainMenuState == 1)
					{
						this.SetupControls("reset", false);
						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
					}
					if (this.mainMenuAdditionalSelector.currentMount == 0 && this.myGameManager.myControlManager.MenuEnter("menu") && this.myGameManager.blockRot <= 0f && this.mainMenuState == 1)
					{
						this.SetupControls("reset", false);
						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
					}
					
					if (this.mainMenuAdditionalSelector.currentMount == 1 && this.myGameManager.myControlManager.MenuEnter("menu") && this.myGameManager.blockRot <= 0f)
					{
						
						this.myGameManager.mySaveManager.ExternallySaveOptions();
						this.SetupOptionsMenu(this.optionsSubMenu, true);
						this.myGameManager.blockRot = 1.5f;
						this.isOptionsActive = true;
						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");

					}
					if (this.mainMenuAdditionalSelector.currentMount == 2 && this.myGameManager.myControlManager.MenuEnter("menu") && this.myGameManager.blockRot <= 0f)
					{
						this.myGameManager.mySaveManager.ExternallySaveOptions();
						this.myGameManager.blockRot = 0.5f;
						this.myGameManager.mySaveManager.turnBased = false;
						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
						// blockMenuInput and clearing cryptmasterMenuIsUp stop further menu input
						// and lower the menu figure while the game loads.
						this.blockMenuInput = true;
						this.myGameManager.StartGame();
						this.cryptmasterMenuIsUp = false;
					}
					if (this.mainMenuAdditionalSelector.currentMount == 3 && this.myGameManager.myControlManager.MenuEnter("menu") && this.myGameManager.blockRot <= 0f)
					{
						this.myGameManager.mySaveManager.ExternallySaveOptions();
						this.myGameManager.blockRot = 0.5f;
						
						this.myGameManager.mySaveManager.turnBased = true;

						this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");
						this.blockMenuInput = true;
						this.myGameManager.StartGame();
						this.cryptmasterMenuIsUp = false;
					}
				}
			}
		}
		if (this.isOptionsActive)
		{
			// Finds the selected option by counting unbanned options until the count equals
			// currentMount, since the selector's backers hold only unbanned options; the banned
			// list is rebuilt every frame first.
			if (this.currOptionsList != null)
			{
				GameOption targetOption = null;
				if (this.optionsSelector.currentMount < this.currOptionsList.allMenuOptions.Count)
				{
					this.SetupBannedOptionsLists();
					int correctMount = 0;
					foreach (GameOption myOption in this.currOptionsList.allMenuOptions)
					{
						if (!currentBannedList.Contains(myOption.optionName.ToLower()))
						{
							if (correctMount == this.optionsSelector.currentMount)
							{
								targetOption = myOption;
								targetOption.Select();
								break;
							}
							correctMount++;
						}
					}
				}
				this.DeselecteOptionsTexts(targetOption);
				if (this.myGameManager.myControlManager.UpArrow(false, false, "menu"))
				{
					if (this.optionsSelector.currentMount > 0)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.optionsSelector.currentMount--;
						this.optionsSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				if (this.myGameManager.myControlManager.DownArrow(false, false, "menu"))
				{
					if (this.optionsSelector.currentMount < this.optionsSelector.allBackers.Count - 1)
					{
						this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
						this.optionsSelector.currentMount++;
						this.optionsSelector.Refresh();
						this.myGameManager.blockRot = 0.5f;
					}
				}
				// On the top header, left and right change tabs and reload them without resetting
				// the container position; with voice disallowed, index 3 is stepped over, so 4
				// goes left to 2 and 2 goes right to 4.
				if (this.currOptionsList.allMenuOptions[this.optionsSelector.currentMount].optionName == "[TOPHEADER]")
				{
					if (this.myGameManager.myControlManager.LeftArrow(false, false, "menu"))
					{
						if (this.optionsSubMenu > 0)
						{
							this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
							this.optionsSubMenu--;
							if (!allPlatforms[currentPlatform].doesAllowVoice && optionsSubMenu == 3)
							{
								this.optionsSubMenu = 2;
							}
							this.SetupOptionsMenu(this.optionsSubMenu, false);
							this.myGameManager.blockRot = 1.5f;
						}
					}
					if (this.myGameManager.myControlManager.RightArrow(false, false, "menu"))
					{
						if (this.optionsSubMenu < this.allOptionsLists.Count - 1)
						{
							this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
							this.optionsSubMenu++;
							if (!allPlatforms[currentPlatform].doesAllowVoice && optionsSubMenu == 3)
							{
								this.optionsSubMenu = 4;
							}
							this.SetupOptionsMenu(this.optionsSubMenu, false);
							this.myGameManager.blockRot = 1.5f;
						}
					}
				}
				if (targetOption != null)
				{

					// The first option snaps to its scale; later ones ease at a rate that starts
					// at the option count plus 11 and drops by one per row, so with 10 options the
					// second eases at 21 and the last at 13.
					int mainScale = this.currOptionsList.allMenuOptions.Count + 12;
					int mainCount = 0;
					foreach (GameOption myOption in this.currOptionsList.allMenuOptions)
					{
						if (mainCount == 0)
						{
							if (myOption == targetOption)
							{
								myOption.transform.localScale = new Vector3(1.06f, 1f, 1f);
							}
							else
							{
								myOption.transform.localScale = Vector3.one;
							}
						}
						else if (myOption == targetOption)
						{
							myOption.transform.localScale = Vector3.Lerp(myOption.transform.localScale, new Vector3(1.06f, 1f, 1f), Time.deltaTime * mainScale);
						}
						else
						{
							myOption.transform.localScale = Vector3.Lerp(myOption.transform.localScale, Vector3.one, Time.deltaTime * mainScale);
						}
						mainCount += 1;
						mainScale -= 1;
					}
					// Clear saves and view credits need blockRot below zero; view credits marks
					// end credits and closes with a full game reload.
					if (targetOption.optionName == "[CLEARSAVES]" && this.myGameManager.blockRot < 0f && (this.myGameManager.myControlManager.Enter("menu") || this.myGameManager.myControlManager.EnterSingle("menu")))
					{
						this.myGameManager.blockRot = 0.5f;
						this.myGameManager.mySaveManager.ClearAllSaves(true, true, false);
					}
					if (targetOption.optionName == "[VIEWCREDITS]" && this.myGameManager.blockRot < 0f && (this.myGameManager.myControlManager.Enter("menu") || this.myGameManager.myControlManager.EnterSingle("menu")))
					{
                        this.myGameManager.mySaveManager.isShowingEndCredits = true;
                        this.myGameManager.blockRot = 0.5f;
						CloseOptions(true);
					}
					if (this.myGameManager.myControlManager.MenuCancel() && this.myGameManager.blockRot < 0f)
					{
						this.myGameManager.blockRot = 1.5f;
						CloseOptions(false);
					}
					if ((this.myGameManager.myControlManager.Enter("menu") && targetOption.optionName == "[BACK]") || (this.myGameManager.myControlManager.EnterSingle("menu") && targetOption.optionName == "[BACK]"))
					{
						this.myGameManager.blockRot = 1.5f;
						CloseOptions(false);
					}

					// Slider options step within 0 to count - 1, reselect and store the choice. A
					// language change closes with a full reload, speech volume plays a sample line
					// and ambient volume plays an impact sound unless the CryptMaster is running.
					if (!targetOption.isStringOnly && targetOption.mySlider)
					{
						if (targetOption.mySlider.allSliderOptions.Count > 0)
						{
							if (this.myGameManager.myControlManager.LeftArrow(false, false, "menu") && targetOption.currentlySelectedOption > 0)
							{
								this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
								targetOption.currentlySelectedOption--;
								targetOption.Select();
								this.myGameManager.mySaveManager.UpdateOptions(targetOption);
								if (targetOption.optionName == "[LANGUAGE]")
								{
									this.myGameManager.blockRot = 0.5f;
									CloseOptions(true);
								}
								if (targetOption.optionName == "[SPEECHVOLUME]")
								{
									AudioClip theTest = this.myGameManager.myAudioManager.ReturnPoolAudio("exitPool");
									if (theTest)
									{
										this.myGameManager.myAudioManager.PlayTestVOClip(theTest);
									}
								}
								if (targetOption.optionName == "[AMBIENTVOLUME]" && !this.myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
								{

									this.myGameManager.myAudioManager.PlayPoolAudio("skeletonImpactPool");
								}
							}
							if (this.myGameManager.myControlManager.RightArrow(false, false, "menu") && targetOption.currentlySelectedOption < targetOption.mySlider.allSliderOptions.Count - 1)
							{
								this.myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
								targetOption.currentlySelectedOption++;
								targetOption.Select();
								this.myGameManager.mySaveManager.UpdateOptions(targetOption);
								if (targetOption.optionName == "[LANGUAGE]")
								{
									this.myGameManager.blockRot = 0.5f;
									CloseOptions(true);
								}
								if (targetOption.optionName == "[SPEECHVOLUME]")
								{
									AudioClip theTest = this.myGameManager.myAudioManager.ReturnPoolAudio("exitPool");
									if (theTest)
									{
										this.myGameManager.myAudioManager.PlayTestVOClip(theTest);
									}
								}
								if (targetOption.optionName == "[AMBIENTVOLUME]" && !this.myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
								{

									this.myGameManager.myAudioManager.PlayPoolAudio("skeletonImpactPool");
								}
							}
						}
					}
					else
					{
						// Options without a usable slider focus their input field and disable
						// every other field in the tab.
						foreach (GameOption myOption in this.currOptionsList.allMenuOptions)
						{
							if (myOption.myInput)
							{
								if (myOption == targetOption)
								{
									myOption.myInput.interactable = true;
									myOption.myInput.Select();
									myOption.myInput.ActivateInputField();
								}
								else
								{
									myOption.myInput.interactable = false;
								}
							}
						}
					}
				}
				this.myGameManager.optionsContainer.transform.localPosition = Vector3.Lerp(this.myGameManager.optionsContainer.transform.localPosition, new Vector3(0f, this.optionsOffset, 0f), Time.deltaTime * 15f);
			}
		}
		else
		{
			this.myGameManager.optionsContainer.transform.localPosition = Vector3.Lerp(this.myGameManager.optionsContainer.transform.localPosition, new Vector3(3000f, this.optionsOffset, 0f), Time.deltaTime * 15f);
		}
		// Whatever the slide did, the container's y is pinned to optionsOffset each frame.
		this.myGameManager.optionsContainer.transform.localPosition = new Vector3(this.myGameManager.optionsContainer.transform.localPosition.x, this.optionsOffset, this.myGameManager.optionsContainer.transform.localPosition.z);
	}

	/// <summary>
	/// Runs whenever the game is not in play. The menu figure rises to its start position at rate 5
	/// once the menu is up and sinks by cmMenuOffset at rate 1 otherwise. The eyes get last frame's
	/// eased angle before the easing toward the SlowLoop target updates it.
	/// </summary>
	private void UpdateMenuVisuals()
	{
		if (this.cryptmasterMenuIsUp)
		{
			this.menuCryptMaster.transform.position = Vector3.Lerp(this.menuCryptMaster.transform.position, this.cmMenuStartPos, Time.deltaTime * 5f);
		}
		else
		{
			this.menuCryptMaster.transform.position = Vector3.Lerp(this.menuCryptMaster.transform.position, this.cmMenuStartPos + new Vector3(0f, this.cmMenuOffset, 0f), Time.deltaTime * 1f);

		}
		
		this.myGameManager.menuCrypteyeLeft.transform.localEulerAngles = this.cryptMasterMenuEyeRotLerp;
		this.myGameManager.menuCrypteyeRight.transform.localEulerAngles = this.cryptMasterMenuEyeRotLerp;
		this.cryptMasterMenuEyeRotLerp = Vector3.Lerp(this.cryptMasterMenuEyeRotLerp, this.cryptMasterMenuEyeRot, Time.deltaTime * 5f);
	}

	/// <summary>
	/// Closes options: snaps the minimap icon, saves options, makes every input field
	/// non-interactable and reloads the whole game when asked; on main-menu page 1 it also
	/// reapplies the current backdrop.
	/// </summary>
	void CloseOptions(bool _doesReload)
	{
		this.myGameManager.myMenuManager.SetMiniMapCharacter(true);
		this.myGameManager.mySaveManager.SaveOptions();
		this.isOptionsActive = false;
		this.myGameManager.blockRot = 1.5f;
		foreach (GameOption myOption in this.currOptionsList.allMenuOptions)
		{
			if (myOption.myInput)
			{
				myOption.myInput.interactable = false;
			}
		}
		if (_doesReload)
		{
			this.myGameManager.ReloadEntireGame();
		}
		if (this.mainMenuState == 1)
		{
			print("WARNING: Dynamically reloading options for ingame!");
			DyanmicallyReloadIngameOptions();
		}
	}

	private void CloseDebug()
    {
		this.isDebugActive = false;
		this.myGameManager.blockRot = 1.5f;
		this.debugSelector.transform.parent.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reapplies the current backdrop so changed settings take effect without a reload; does
	/// nothing when no backdrop is set.
	/// </summary>
	private void DyanmicallyReloadIngameOptions()
	{
		if (this.myGameManager.myWorldManager.myCurrentBackdrop)
		{
			this.myGameManager.myWorldManager.UpdateBackdrop(this.myGameManager.myWorldManager.myCurrentBackdrop);
		}
	}

	/// <summary>
	/// True only if a mode backer with exactly this baseName exists and
	/// DetectPlatformControlOptions left it enabled; comparison is case-sensitive.
	/// </summary>
	public bool CheckModeActive(string _checkName)
    {
		bool isChecked = false;
		foreach (MenuBacker myBackers in allModeBackers)
		{
			if (myBackers.baseName == _checkName && !myBackers.isDisabled)
			{
				isChecked = true;
				break;
			}
		}
		return isChecked;
	}

	/// <summary>
	/// Enables each mode backer unless its baseName is listed, with exact case, in the current
	/// platform's allBannedModes; isDisabled records the result for CheckModeActive.
	/// </summary>
	void DetectPlatformControlOptions()
	{
		GamePlatforms currPlatform = allPlatforms[currentPlatform];
		
		foreach (MenuBacker myBackers in this.allModeBackers)
		{
			if (!currPlatform.allBannedModes.Contains(myBackers.baseName))
			{
				myBackers.parentContainer.SetActive(true);
				myBackers.isDisabled = false;
			}
			else
			{
				myBackers.parentContainer.SetActive(false);
				myBackers.isDisabled = true;
			}
		}
	}
	public void PulseJar()
	{
		base.StartCoroutine("DelayedPulseJar");
	}
	/// <summary>
	/// Does nothing unless the count exceeds swearJarMinShow. Otherwise the jar waits 0.1 seconds,
	/// pops to 1.2, settles at 1 with sound and a shake of 4 after another 0.1 seconds, and hides
	/// after five seconds.
	/// </summary>
	private IEnumerator DelayedPulseJar()
	{
		if (this.myGameManager.mySaveManager.swearJarCount > this.myGameManager.mySaveManager.swearJarMinShow)
		{
			yield return new WaitForSeconds(0.1f);
			this.jarScaler = 1.2f;
			yield return new WaitForSeconds(0.1f);
			this.myGameManager.myAudioManager.PlayPoolAudio("swearJarEffectPool");
			this.jarScaler = 1f;
			this.jarShaker = 4f;
			yield return new WaitForSeconds(5f);
			this.jarScaler = 0f;
			this.jarShaker = 0f;
		}
	}

	/// <summary>
	/// Applies a control scheme chosen on the start screen, or returns to it with "reset". A real
	/// scheme moves to page 1, stores the scheme as currentGameModeName and updates tooltip keys;
	/// false hides the tooltips and stays on page 0. The scheme also marks the recommended mode
	/// backer, sets the rewired, virtual keyboard and joypad flags, and labels both mode backers
	/// Begin or Continue depending on a save point.
	/// </summary>
	public void SetupControls(string _controlsType, bool _hasSet)
	{
		print("WARNING: SETTING CONTROLS TO: " + _controlsType);
		// Same fixed selector indices as Start.
		this.mainMenuAdditionalSelector = allJoySelectors[0];
		this.mainMenuSelector = allJoySelectors[1];
		this.exitMenuSelector = allJoySelectors[2];
		this.optionsSelector = allJoySelectors[3];

		
		this.mainMenuSelector.currentMount = 1;
		this.mainMenuAdditionalSelector.currentMount = 1;
		if (_hasSet)
        {
			this.mainMenuState = 1;
		}
        else
        {
			this.mainMenuState = 0;

		}
		this.myGameManager.blockRot = 0.5f;
		this.myGameManager.myAudioManager.PlayPoolOrGeneric("menuConfirm01");

		if (_hasSet)
        {
			this.myGameManager.mySaveManager.currentGameModeName = _controlsType;
			SetupTooltipMiniJoys(_controlsType);
		}
		
		this.myGameManager.myToolTip.SetTooltipState("controls");
		if (!_hasSet)
        {
			this.myGameManager.myToolTip.HideAll(true);
		}


		// Reset returns to page 0 with every main-menu selector cleared and deactivated and both
		// recommendations removed.
		if (_controlsType == "reset")
		{
			this.myGameManager.myTestBot.useRewired = true;

			this.myGameManager.blockRot = 0.5f;
			this.mainMenuState = 0;
			DetectPlatformControlOptions();
			allGameModeBackers[0].isRecommended = false;
			allGameModeBackers[1].isRecommended = false;
			foreach (MenuBacker myBacker in this.mainMenuSelector.allBackers)
			{
				myBacker.isActive = false;
			}
			this.mainMenuSelector.currentMount = 0;
			this.mainMenuSelector.isActive = false;
			this.mainMenuAdditionalSelector.currentMount = 0;
			this.mainMenuAdditionalSelector.isActive = false;
		}
        else
		{
			this.mainMenuSelector.currentMount = 0;
			foreach (MenuBacker myBacker in this.mainMenuSelector.allBackers)
			{
				myBacker.isActive = false;
			}
			// After a real choice the main selector's cursor is 0 and the additional row keeps the
			// cursor of 1 set above, on the options entry.
			this.mainMenuAdditionalSelector.allBackers[0].isActive = true;

			this.mainMenuAdditionalSelector.isActive = true;
		}

		if (_controlsType == "keyboard" || _controlsType == "keyboardvoice")
		{
			allGameModeBackers[0].isRecommended = true;
			// The recommended label's current text is the lookup key and is replaced by its
			// translation.
			allGameModeBackers[0].recommendedText.text = this.myGameManager.mySaveManager.ReturnLookup("word", allGameModeBackers[0].recommendedText.text);
			allGameModeBackers[1].isRecommended = false;
			this.myGameManager.myTestBot.useRewired = false;
			this.joypadWarning.gameObject.SetActive(false);
		}
		else
		{
			this.myGameManager.myTestBot.useRewired = true;
		}

		if (_controlsType == "joypad")
		{
			// The joypad warning shows only for "joypad" and only on platforms that request it.
			this.joypadWarning.gameObject.SetActive(this.allPlatforms[currentPlatform].doesShowJoypadWarning);
			this.joypadWarningText.text = this.myGameManager.mySaveManager.ReturnLookup("sentence", this.joypadWarningText.text);
		}
		if (_controlsType == "joypad" || _controlsType == "joypadvoice")
		{
			allGameModeBackers[0].isRecommended = false;
			allGameModeBackers[1].isRecommended = true;
			allGameModeBackers[1].recommendedText.text = this.myGameManager.mySaveManager.ReturnLookup("word", allGameModeBackers[1].recommendedText.text);
			this.myGameManager.myTestBot.useVirtualKeyboard = true;
			this.myGameManager.myTestBot.useJoypad = true;
			this.myGameManager.myVirtualKeyboard.doesTrackMouse = this.myGameManager.myTestBot.useMouse;
		}
		else
		{
			this.myGameManager.myTestBot.useVirtualKeyboard = false;
			this.myGameManager.myTestBot.useJoypad = false;
			this.myGameManager.myVirtualKeyboard.doesTrackMouse = this.myGameManager.myTestBot.useMouse;
		}


		// hasSavePoint decides whether both mode backers read "Continue" or "Begin".
		if (this.myGameManager.mySaveManager.hasSavePoint)
		{
			allGameModeBackers[0].myTopText.text = this.myGameManager.mySaveManager.ReturnLookup("word", "Continue");
			allGameModeBackers[1].myTopText.text = this.myGameManager.mySaveManager.ReturnLookup("word", "Continue");
		}
		else
        {
			allGameModeBackers[0].myTopText.text = this.myGameManager.mySaveManager.ReturnLookup("word", "Begin");
			allGameModeBackers[1].myTopText.text = this.myGameManager.mySaveManager.ReturnLookup("word", "Begin");
		}
		this.myGameManager.mySaveManager.ExternallySaveOptions();
		mainMenuAdditionalSelector.Refresh();
		mainMenuSelector.Refresh();
	}

	/// <summary>
	/// Makes every string-only option except the selected one non-interactable, so only one text
	/// field takes input.
	/// </summary>
	private void DeselecteOptionsTexts(GameOption _currOption)
	{
		foreach (GameOption myOption in this.currOptionsList.allMenuOptions)
		{
			if (myOption.isStringOnly && myOption != _currOption)
			{
				if (myOption.myInput)
				{
					myOption.myInput.interactable = false;
				}
			}
		}
	}

	/// <summary>
	/// Showing re-enables only the mana mesh and overworld; the other HUD pieces are switched off
	/// when hiding and not re-enabled here.
	/// </summary>
	public void ShowMenuItems(bool _isShow)
	{
		this.myGameManager.myManaContainer.meshContainer.SetActive(_isShow);
		this.myGameManager.myOverworld.gameObject.SetActive(_isShow);

		if (!_isShow)
		{
			myGameManager.myTextManager.miniManaContainer.gameObject.SetActive(_isShow);
			this.myGameManager.myCryptMaster.myChestContainer.SetActive(_isShow);

			this.myGameManager.myCombatManager.hourglass.SetActive(_isShow);
			this.myGameManager.nocastIcon.SetActive(_isShow);
			this.myGameManager.enemyBattleContainer.gameObject.SetActive(_isShow);
			this.myGameManager.myCryptMaster.myChestContainer.SetActive(_isShow);
		}
	}

	/// <summary>
	/// Sets per-frame HUD scales. The swear jar shows only with the mana orb visible, a count above
	/// 0 and the orb down; the orb scale is 4 or 0, with forceShowOrb overriding; the collectable
	/// grows to 1.6 times size while shopping; and the map icon shows at scale 3 while
	/// mapTopScaleCooldown runs down.
	/// </summary>
	public void UpdateTopMenu()
	{
		if (this.myGameManager.mySaveManager.isManaOrbVisible && myGameManager.mySaveManager.swearJarCount > 0 && this.myGameManager.mySaveManager.isManaOrbVisible && isManaOrbDown)
        {
			jarMainScaler = 1f;
			
		}
        else
        {
			jarMainScaler = 0f;
		}
		
		float shopScale = 0f;
		if (this.myGameManager.myInventory.isShopping)
		{
			shopScale = 1.6f;
		}
        else
        {
			shopScale = 1f;
		}
		// && binds tighter than ||, so forceShowOrb shows the orb regardless of the other two
		// conditions.
		if (this.myGameManager.mySaveManager.isManaOrbVisible && isManaOrbDown|| forceShowOrb)
        {
			this.myGameManager.myManaContainer.baseScaler = 4f;
		}
        else
        {
			this.myGameManager.myManaContainer.baseScaler = 0f;
		}
		// The collectable shows when visible and down, or whenever the inventory is collecting.
		if (this.myGameManager.mySaveManager.isCollectableIconVisible && this.isCollectableDown || this.myGameManager.myInventory.isCollecting)
		{
			this.collectableHeightOffset = 1f;
		}
		else
		{
			this.collectableHeightOffset = 0f;
		}
		this.collectableTopWorld.transform.localScale = Vector3.Lerp(this.collectableTopWorld.transform.localScale, Vector3.one * this.collectableHeightOffset * shopScale, Time.deltaTime * 11f);
		
		if (this.mapTopScaleCooldown > 0f)
        {
			this.mapTopScaleCooldown -= Time.deltaTime;
			this.mapTopIconScale = 1f;
		}
		else
        {
			this.mapTopIconScale = 0f;
		}
		this.mapTopIcon.transform.localScale = Vector3.Lerp(this.mapTopIcon.transform.localScale, Vector3.one * 3f * this.mapTopIconScale, Time.deltaTime * 11f);
		// The map icon follows the minimap player arrow plus mapTopIconOffset.
		this.mapTopIcon.transform.position = this.mapTopIconOffset + minimapCharacterNonRotate.transform.position;
	}

	/// <summary>
	/// Switches between menu and gameplay presentation: containers, canvases, cameras, version text
	/// and the language flag highlight. Any language other than "ENG" highlights the other flag.
	/// Menu sound and cryptmasterMenuIsUp follow two seconds later through ShowMenuEffects.
	/// </summary>
	public void ShowMainMenu(bool isShow)
	{

		if (isShow)
        {
			this.mainMenuContainer.SetActive(true);
		}
		foreach (GameObject myMainConatiners in this.mainMenuContainers)
		{
			myMainConatiners.SetActive(isShow);
		}
		this.gameplayCanvas.enabled = !isShow;

		if (this.myGameManager)
		{
			this.myGameManager.myCameraObj.SetActive(!isShow);
			this.myGameManager.myMenuCameraObj.SetActive(isShow);
			this.myGameManager.versionText.SetActive(isShow);

			this.myGameManager.mainMenuStart.SetActive(isShow);
			this.myGameManager.nocastIcon.SetActive(!isShow);
			this.myGameManager.faderImg.gameObject.SetActive(true);
			this.myGameManager.myMenuManager.isPlayingMenuMusic = isShow;
            if (this.myGameManager.mySaveManager)
            {
                if (this.myGameManager.mySaveManager.language == "ENG")
                {
					engFlag.color = new Color(1f, 1f, 1f, 1f);
					spaFlag.color = new Color(1f, 1f, 1f, 0.3f);
				}
                else
                {
					engFlag.color = new Color(1f, 1f, 1f, 0.3f);
					spaFlag.color = new Color(1f, 1f, 1f, 1f);
				}
            }

			if (isShow)
            {
				// Showing the menu moves the bottom container to y 9999, out of view, and resets
				// the macro map shortcut counter.
				this.myGameManager.bottomContainer.transform.position = new Vector3(0f, 9999f, 0f);
				this.myGameManager.currMacroMapShorcuts = 0;

			}
            else
            {
				this.myGameManager.bottomContainer.transform.position = new Vector3(0f, 0f, 0f);
			}
		}
		base.StartCoroutine(ShowMenuEffects(isShow));
	}
	/// <summary>
	/// The two-second delay holds back the menu figure, header fades and start icons, which all
	/// wait on cryptmasterMenuIsUp.
	/// </summary>
	private IEnumerator ShowMenuEffects(bool isShow)
	{
		yield return new WaitForSeconds(2f);

        if (isShow)
        {
			this.myGameManager.myAudioManager.PlayGenericAudio("cursorReady01");
		}
		this.cryptmasterMenuIsUp = isShow;
		if (isShow)
		{
			this.myGameManager.myMenuManager.isPlayingMenuMusic = true;
			this.myGameManager.myAudioManager.SetMainMenuAudio("menu01");
			this.myGameManager.myAudioManager.isCheckingForMenuMusic = true;

		}

	}

	/// <summary>
	/// Rebuilds one compass piece per exit point, in the same order as allExitPoints, because
	/// UpdateCompass pairs piece i with exit i. Old pieces are copied out before the list is
	/// cleared and then destroyed. Pieces start active only when the minimap is off.
	/// </summary>
	public void SetupCompass()
    {
		if (this.myGameManager.allCompassPieces.Count > 0)
		{
			//destroy old compass pieces
			List<GameObject> oldCompasses = new List<GameObject>();
			foreach (GameObject myComps in this.myGameManager.allCompassPieces)
			{
				oldCompasses.Add(myComps);
			}
            this.myGameManager.allCompassPieces.Clear();

            foreach (GameObject myComps in oldCompasses)
            {
				Destroy(myComps.gameObject);
            }

		}


		foreach (Vector3 mySpots in this.myGameManager.allExitPoints)
		{
			GameObject newMappy = Instantiate(this.myGameManager.CompassPiecePrefab.gameObject);
			newMappy.transform.parent = this.myGameManager.worldCompass.transform;
			newMappy.transform.position = this.myGameManager.worldCompass.transform.position;
			this.myGameManager.allCompassPieces.Add(newMappy);
			if (this.myGameManager.mySaveManager.useMiniMap)
            {
				newMappy.gameObject.SetActive(false);
			}
            else
            {
				newMappy.gameObject.SetActive(true);
			}
			
		}
	}
	/// <summary>
	/// Without the minimap, piece i is stacked 0.025 units per index above the compass (0.15 lower
	/// while twitch chat is active) and aims at exit i. Beyond 16 units it scales to 1 / (distance
	/// * 0.005) clamped to 0.6..1.3: 100 units gives 1.3, 250 gives 0.8 and 500 gives 0.6. Closer
	/// exits shrink their piece to nothing. The ring faces a far point on negative x, turned by
	/// compassRotator.
	/// </summary>
	public void UpdateCompass()
	{
		if (!this.myGameManager.mySaveManager.useMiniMap)
		{
			int counter = 0;
			foreach (GameObject myCompass in this.myGameManager.allCompassPieces)
			{
				
				
					Vector3 currentWorldPos = myCompass.transform.position;
					Vector3 lookAtTarg = this.myGameManager.allExitPoints[counter];
					Vector3 direction = lookAtTarg - currentWorldPos;
					float fluidDist = Vector3.Distance(currentWorldPos, lookAtTarg);
                    float compassHeight = 0f;
                    if (this.myGameManager.mySaveManager.myTwitchChat.isActive)
                    {
						compassHeight = -0.15f;
					}
					if (fluidDist > 16f)
					{
						Quaternion lookRot = Quaternion.Lerp(myCompass.transform.rotation, Quaternion.LookRotation(direction, Vector3.up), Time.deltaTime * 12f);
						myCompass.transform.position = new Vector3(this.myGameManager.worldCompass.transform.position.x, this.myGameManager.worldCompass.transform.position.y + (counter * 0.025f) + compassHeight, this.myGameManager.worldCompass.transform.position.z);
						myCompass.transform.rotation = lookRot;
						float dimScaler = Mathf.Clamp((1f / (fluidDist * 0.005f)), 0.6f, 1.3f);
						myCompass.transform.localScale = Vector3.Lerp(myCompass.transform.localScale, Vector3.one * dimScaler, Time.deltaTime * 12f);
					}
					else
					{
						myCompass.transform.localScale = Vector3.Lerp(myCompass.transform.localScale, Vector3.one * 0.0001f, Time.deltaTime * 12f);

					}
				
				counter++;
			}
		}
        // Pieces and ring are hidden whenever the minimap is in use.
        foreach (GameObject myCompass in this.myGameManager.allCompassPieces)
        {
			myCompass.SetActive(!this.myGameManager.mySaveManager.useMiniMap);
		}


		myGameManager.compassRing.gameObject.SetActive(!this.myGameManager.mySaveManager.useMiniMap);

		if (!this.myGameManager.mySaveManager.useMiniMap)
        {

			if (this.myGameManager.currentLevelFile)
            {
				if (this.myGameManager.currentLevelFile.compassOffset == -1)
				{
					this.compassRotator += (55f * Time.deltaTime);
				}
                else
                {
					this.compassRotator = this.myGameManager.currentLevelFile.compassOffset * 90f;

				}
				Vector3 currentWorldPos = myGameManager.compassRing.transform.position;
				Vector3 lookAtTarg = new Vector3(-1000000f, 0f, 0f);
				Vector3 direction = lookAtTarg - currentWorldPos;
				Quaternion lookRot = Quaternion.Lerp(myGameManager.compassRing.transform.rotation, Quaternion.LookRotation(direction, Vector3.up) * Quaternion.Euler(0f, this.compassRotator, 0f), Time.deltaTime * 12f);
				myGameManager.compassRing.transform.rotation = lookRot;
			}
		}
	}



	/// <summary>
	/// Builds minimap tiles for every active map piece that doesn't block player movement, in three
	/// passes: place tiles and show authored walls, doors, scroll notes and lights; mark edges with
	/// no walkable neighbour; then show backings and display art and call Process. Tiles are
	/// appended to allMiniMapTiles, which ClearMiniMap empties, so a rebuild without it keeps the
	/// old tiles as well.
	/// </summary>
	public void BuildMiniMap()
	{
		hasBuiltMiniMap = false;
		foreach (MapPiece myMapPieces in this.myGameManager.myWorldManager.allActiveMapPieces)
		{
			if (!myMapPieces.myNode.blockPlayerMovement)
			{
				MiniMapTile miniMapTile = Instantiate(this.miniMapTilePrefab).GetComponent<MiniMapTile>();
				miniMapTile.myMapPiece = myMapPieces;

				// Tiles are centred on the container: grid position times minimapScaler minus half
				// the grid size. With scaler 10 and an 8 by 6 grid, piece (2,1) lands at (-20,
				// -20).
				miniMapTile.transform.position = this.miniMapContainer.transform.position + new Vector3((myMapPieces.xPos * this.minimapScaler), (myMapPieces.yPos * this.minimapScaler), 0f) - new Vector3((this.myGameManager.myWorldManager.maxXSize * minimapScaler), (this.myGameManager.myWorldManager.maxYSize * minimapScaler), 0f) / 2f;
				miniMapTile.transform.SetParent(miniMapContainer.transform);
				miniMapTile.transform.localScale = Vector3.one * minimapTileScale;
				miniMapTile.xPos = myMapPieces.xPos;
				miniMapTile.yPos = myMapPieces.yPos;
				foreach (MiniMapTile.MiniMapWall assignMiniMapWall in miniMapTile.allMiniMapWalls)
				{
					foreach (GameObject myMiniMapWalls in assignMiniMapWall.allWalls)
					{
						myMiniMapWalls.SetActive(false);
					}
				}
				miniMapTile.doorIcon.SetActive(false);
				miniMapTile.myHighlightIcon.SetActive(false);

				if (!miniMapTile.myMapPiece.isInvisible && !miniMapTile.myMapPiece.alwaysBlockPlayer)
				{
					foreach (MapWall myWall in myMapPieces.allWalls)
					{
						
						// For a blocking wall, the minimapRotMatch entry at index placeDirection
						// names the wall group; a random wall from that group is shown, moved
						// under the container and kept in allExternalMiniMapObjs so ClearMiniMap
						// can destroy it.
						if (myWall.blockDirection)
						{
							int newCounter = 0;
							foreach (string myMiniMapStrings in this.minimapRotMatch)
							{

								MiniMapTile.MiniMapWall miniMapWallTheory = null;
								if (myWall.placeDirection == newCounter)
								{
									miniMapWallTheory = ShowMiniMapWall(minimapRotMatch[newCounter], miniMapTile);
								}
								if (miniMapWallTheory != null)
								{
									GameObject myBlockingWall = miniMapWallTheory.allWalls[UnityEngine.Random.Range(0, miniMapWallTheory.allWalls.Count)];
									myBlockingWall.SetActive(true);
									myBlockingWall.transform.SetParent(miniMapContainer.transform, true);
									Image myImage = myBlockingWall.GetComponent<Image>();
									allExternalMiniMapObjs.Add(myImage);

									miniMapTile.hasActivatedWall = true;
									miniMapWallTheory.isActive = true;
								}
								newCounter++;
							}
						}
					}
				}
				if (myMapPieces.myNode.isCompassExit)
				{
					miniMapTile.doorIcon.SetActive(true);
					miniMapTile.isDoorActive = true;
				}
				bool hasFoundNode = false;
				foreach (SaveManager.MiniMapNodes theNode in this.myGameManager.mySaveManager.allMiniMapNodes)
				{
					// A saved note matches on grid position and the lower-cased level name, and
					// its scroll is scaled by 1.2 plus lowResTextScaleAdder / 9, times the note's
					// own scaler.
					if (miniMapTile.xPos == theNode.mapX && miniMapTile.yPos == theNode.mapY && theNode.mapName == this.myGameManager.currentLevelFile.levelName.ToLower())
					{
						miniMapTile.myScroll.SetActive(true);
						miniMapTile.myScroll.transform.SetParent(nonRotateMinimapContainer.transform);
						miniMapTile.myScrollText.text = theNode.nodeText;
						miniMapTile.myScroll.transform.localScale = miniMapTile.myScroll.transform.localScale * (1.2f + (lowResTextScaleAdder / 9f)) * theNode.scaler;
						hasFoundNode = true;
						break;
					}
				}
				if (!hasFoundNode)
				{
					miniMapTile.myScroll.SetActive(false);
				}
				if (myMapPieces.myNode.doesHaveLight)
				{
					miniMapTile.myHighlightIcon.SetActive(true);
				}

				this.allMiniMapTiles.Add(miniMapTile);
			}
		}
		// For each visible, non-blocking tile, a neighbour missing in x-1, x+1, y-1 or y+1 marks
		// the wall group named by minimapSubRotMatch entry 0, 1, 2 or 3 active.
		foreach (MiniMapTile myMiniMapTile in this.allMiniMapTiles)
		{
			if (!myMiniMapTile.myMapPiece.alwaysBlockPlayer && !myMiniMapTile.myMapPiece.isInvisible)
			{
				MiniMapTile.MiniMapWall miniMapWallTheory = null;
				if (!this.CheckMiniMap(myMiniMapTile.xPos - 1, myMiniMapTile.yPos))
				{
					miniMapWallTheory = ShowMiniMapWall(minimapSubRotMatch[0], myMiniMapTile);
					if (miniMapWallTheory != null)
					{
						miniMapWallTheory.isActive = true;
						myMiniMapTile.hasActivatedWall = true;
					}
				}
				if (!this.CheckMiniMap(myMiniMapTile.xPos + 1, myMiniMapTile.yPos))
				{
					miniMapWallTheory = ShowMiniMapWall(minimapSubRotMatch[1], myMiniMapTile);
					if (miniMapWallTheory != null)
					{
						miniMapWallTheory.isActive = true;
						myMiniMapTile.hasActivatedWall = true;

					}
				}
				if (!this.CheckMiniMap(myMiniMapTile.xPos, myMiniMapTile.yPos - 1))
				{
					miniMapWallTheory = ShowMiniMapWall(minimapSubRotMatch[2], myMiniMapTile);
					if (miniMapWallTheory != null)
					{
						miniMapWallTheory.isActive = true;
						myMiniMapTile.hasActivatedWall = true;
					}
				}
				if (!this.CheckMiniMap(myMiniMapTile.xPos, myMiniMapTile.yPos + 1))
				{
					miniMapWallTheory = ShowMiniMapWall(minimapSubRotMatch[3], myMiniMapTile);
					if (miniMapWallTheory != null)
					{
						miniMapWallTheory.isActive = true;
						myMiniMapTile.hasActivatedWall = true;
					}
				}
			}
		}
		// Visible, non-blocking tiles show their backing with a random quarter-turn rotation under
		// the backing container; each tile shows one random display object for its display tile
		// name, rotated by customMapRotation when that entry rotates.
		foreach (MiniMapTile myMiniMapTile in this.allMiniMapTiles)
		{
            if ((myMiniMapTile.hasActivatedWall && !myMiniMapTile.myMapPiece.alwaysBlockPlayer && !myMiniMapTile.myMapPiece.isInvisible) || (!myMiniMapTile.myMapPiece.alwaysBlockPlayer && !myMiniMapTile.myMapPiece.isInvisible))
			{
				myMiniMapTile.myImageBacking.gameObject.SetActive(true);
				myMiniMapTile.myImageBacking.transform.SetParent(minimapBackingContainer.transform);
				myMiniMapTile.myImageBacking.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(0, 4) * 90f));
			}
			else
			{
				myMiniMapTile.myImageBacking.gameObject.SetActive(false);
			}
			foreach (MiniMapTile.MiniMapDisplayTile myDisplayTiles in myMiniMapTile.allMiniMapDisplayTiles)
			{
				if (myDisplayTiles.tileName == myMiniMapTile.myMapPiece.miniMapDisplayTile)
				{
					GameObject showDispObj = myDisplayTiles.allDisplayObjs[UnityEngine.Random.Range(0, myDisplayTiles.allDisplayObjs.Count)];
					showDispObj.gameObject.SetActive(true);
					if (myDisplayTiles.doesRotate)
                    {
						showDispObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, myMiniMapTile.myMapPiece.customMapRotation));
					}
					break;
				}
			}

			myMiniMapTile.Process();
		}
		// The flag is set before snapping the icon so Update starts drawing the finished map.
		this.hasBuiltMiniMap = true;
		SetMiniMapCharacter(true);
		this.UpdateMiniMap();
		minimapstartIcon.transform.position = minimapCharacterIcon.transform.position;

	}

	
	/// <summary>
	/// Returns the first wall group of the tile with this exact name, or null when there is none.
	/// </summary>
	private MiniMapTile.MiniMapWall ShowMiniMapWall(string _miniMapWallName, MiniMapTile _mm)
	{
		MiniMapTile.MiniMapWall returnNumber = null;
		foreach (MiniMapTile.MiniMapWall assignMiniMapWall in _mm.allMiniMapWalls)
		{
			if (assignMiniMapWall.wallDirectionName == _miniMapWallName)
			{
				returnNumber = assignMiniMapWall;
				break;
			}
		}
		return returnNumber;

	}

	/// <summary>
	/// Shader fade is the saved minimapFade percentage times scriptMiniMapFader, clamped to
	/// 0.25..1: 60% with a script fade of 0.5 gives 0.3. "_addFader" receives
	/// minimapRendFaderAdderLerp, which ClearMiniMap sets to 0 and raises to 1 half a second later.
	/// </summary>
	public void UpdateMiniMap()
    {
		this.minimapRendFader = Mathf.Clamp((this.myGameManager.mySaveManager.minimapFade / 100f) * this.scriptMiniMapFader, 0.25f, 1f);
		this.minimapRendFaderAdder = Mathf.Lerp(this.minimapRendFaderAdder, this.minimapRendFaderAdderLerp, Time.deltaTime);
		this.minimapRend.material.SetFloat("_Fader", this.minimapRendFader);
		this.minimapRend.material.SetFloat("_addFader", this.minimapRendFaderAdderLerp);
	}

	/// <summary>
	/// True only for a tile at this grid position whose piece doesn't block movement, isn't always
	/// blocking and isn't invisible; it searches the tile list linearly.
	/// </summary>
	bool CheckMiniMap(int _x, int _y)
	{
		bool hasFoundIt = false;
		foreach (MiniMapTile myMiniJoypadTile in this.allMiniMapTiles)
		{
			if (myMiniJoypadTile.xPos == _x && myMiniJoypadTile.yPos == _y && !myMiniJoypadTile.myMapPiece.myNode.blockPlayerMovement && !myMiniJoypadTile.myMapPiece.alwaysBlockPlayer && !myMiniJoypadTile.myMapPiece.isInvisible)
			{
				hasFoundIt = true;
				break;
			}
		}
		return hasFoundIt;

	}
	/// <summary>
	/// Destroys every spawned minimap object, wall, scroll, backing, tile and breadcrumb, resets
	/// rotation and the player's old position, and stops drawing. The fade target drops to 0 and
	/// returns to 1 half a second later.
	/// </summary>
	public void ClearMiniMap()
	{
		hasBuiltMiniMap = false;
		this.minimapRendFaderAdderLerp = 0f;

		foreach (Image destroyImageObjs in this.allExternalMiniMapObjs)
		{
			Destroy(destroyImageObjs.gameObject);
		}
		foreach (MiniMapTile myMiniJoypadTiles in this.allMiniMapTiles)
		{
			Destroy(myMiniJoypadTiles.myScroll);
			Destroy(myMiniJoypadTiles.myBacking);
			Destroy(myMiniJoypadTiles.gameObject);
		}
		this.allExternalMiniMapObjs.Clear();
		this.allMiniMapTiles.Clear();
		this.miniMapRotator.transform.rotation = Quaternion.Euler(Vector3.zero);
		this.oldPlayerMinimapPos = minimapCharacterIcon.transform.position;


		foreach (MenuManager.BreadCrumbs myBreadCrumbs in this.allBreadCrumbs)
        {
            if (myBreadCrumbs.breadCrumbObj)
            {
				Destroy(myBreadCrumbs.breadCrumbObj);
            }
        }
		allBreadCrumbs.Clear();
		base.StartCoroutine(DelayedClearMiniMap());
	}

	/// <summary>
	/// Drops the fade target to 0 until something raises it again.
	/// </summary>
	public void StartFadeMiniMap()
	{
		this.canFadeMiniMapIn = false;
		this.minimapRendFaderAdderLerp = 0f;

	}
	private IEnumerator DelayedClearMiniMap()
	{
		yield return new WaitForSeconds(0.5f);
		this.canFadeMiniMapIn = true;
		this.minimapRendFaderAdderLerp = 1f;
	}

	// Fields
	[Header("MiniMap")]
	public GameObject miniMapTilePrefab;
	/// <summary>
	/// Parent for tiles, walls and breadcrumbs; tile positions are offsets from its position.
	/// </summary>
	public GameObject miniMapContainer;
	public float minimapScaler;
	public float minimapTileScale;
	/// <summary>
	/// Gates all minimap updates in Update; false from the start of BuildMiniMap until it finishes,
	/// and after ClearMiniMap.
	/// </summary>
	private bool hasBuiltMiniMap;
	public GameObject minimapCharacterIcon;
	public Vector3 oldPlayerMinimapPos;
	public GameObject minimapCharacterNonRotate;
	public GameObject minimapstartIcon;
	public GameObject miniMapRotator;
	public Camera miniMapCamera;
	public Vector3 miniMapOffset;
	public int minimapRotOffset;
	public Vector3 minimapRotVectorOffset;
	public GameObject miniMapRenderObject;
	public GameObject minimapBackingContainer;
	/// <summary>
	/// 0..1 fade eased by Update, lowered while the CryptMaster is active.
	/// </summary>
	public float scriptMiniMapFader;
	public Renderer minimapRend;
	public float minimapRendFader;
	public GameObject minimapDisplayObj;
	public GameObject minimapDisplayOldObj;
	public GameObject minimapDisplayBackingOld;
	public GameObject maximapDisplayObj;
	public Vector3 disabledRotateOffset;
	private Vector3 defaultMinimapDisplayPosition;
	public Vector3 lastMinimapPos;
	public bool canFadeMiniMapIn;
	public GameObject nonRotateMinimapContainer;
	public Vector3 minimapScrollOffset;
	public float minimapRendFaderAdder;
	public float minimapRendFaderAdderLerp;
	public Vector3 mapTopIconOffset;
	public float mapTopIconScale;
	/// <summary>
	/// Seconds left to show the map icon; UpdateTopMenu counts it down and hides the icon at zero.
	/// </summary>
	public float mapTopScaleCooldown;
	public List<MiniMapTile> allMiniMapTiles = new List<MiniMapTile>();
	/// <summary>
	/// Wall group names indexed by a map wall's placeDirection.
	/// </summary>
	public List<string> minimapRotMatch = new List<string>();
	/// <summary>
	/// Wall group names for missing neighbours, in the order x-1, x+1, y-1, y+1.
	/// </summary>
	public List<string> minimapSubRotMatch = new List<string>();
	/// <summary>
	/// Walls moved out of their tiles, tracked so ClearMiniMap can destroy them.
	/// </summary>
	public List<Image> allExternalMiniMapObjs = new List<Image>();
	public List<MenuManager.BreadCrumbs> allBreadCrumbs = new List<MenuManager.BreadCrumbs>();

	[Header("BreadCrumbs Minimap")]
	public GameObject breadCrumbPrefab;


	[Header("Macro Map")]
	public bool isMacroMapVisible;
	public Vector3 macroMapRotationOffset;
	public float macroMapScale;

	[Header("Options Menu")]
	public Renderer menuDarkenerMat;
	/// <summary>
	/// Eased toward 0.75 while an overlay menu is open and written to the darkener material each
	/// frame.
	/// </summary>
	public float menuDarkenerFader;

	/// <summary>
	/// One options tab; allMenuOptions order sets display order and LoadOptionsSelector's layout.
	/// </summary>
	[System.Serializable]
	public class OptionsList
	{
		// Fields
		public string optionListName;
		public string translatedListName;
		public List<MenuBacker> allOptionsMenuBackers = new List<MenuBacker>();
		public List<GameOption> allMenuOptions = new List<GameOption>();
	}


	/// <summary>
	/// A main-menu page title; fader runs from -2 to 1 and is used directly as alpha.
	/// </summary>
	[System.Serializable]
	public class MenuHeader
	{
		// Fields
		public string headerText;
		public TextMeshPro myText;
		public GameObject textBacking;
		public float fader;
	}

	/// <summary>
	/// A start-screen control icon: basePos is its resting spot, iconPos the 250-unit drop while
	/// hidden, and subtlePos the SlowLoop jitter target eased into subtlePosLerp.
	/// </summary>
	[System.Serializable]
	public class MainStartIcons
	{
		// Fields
		public string iconName;
		public GameObject iconObj;
		public Vector3 iconPos;
		public Vector3 basePos;
		public float iconScale;
		public Vector3 subtlePos;
		public Vector3 subtlePosLerp;
	}


	/// <summary>
	/// One credits logo. Its timeline is set by totalFadeInTime and endWaitTime, its end markers by
	/// doesEndCredits and doesEndShortCredits, and blockShowInEndCredits skips it during end
	/// credits.
	/// </summary>
	[System.Serializable]
	public class CreditLogos
	{
		// Fields
		public string creditsName;
		public GameObject logoParentContainer;
		public GameObject LogoContainer;
		public Image logoImage;
		public bool isFadingIn;
		public float fadeInCounter;
		public float totalFadeInTime;
		public string logoPool;
		public AudioClip logoAmbientClip;
		public bool doesFadeIn;
		public bool doesFadeOut;
		public bool doesMuteAmbient;
		public bool doesStartMainMenuMusic;
		public bool doesEndCredits;
		public bool doesEndShortCredits;
		public bool blockShowInEndCredits;
		public float endWaitTime;
		public List<TextMeshProUGUI> allTranslatableText = new List<TextMeshProUGUI>();
		public List<LogoMover> allMovingElements = new List<LogoMover>();
	}

	/// <summary>
	/// A game mode; its allBannedOptions feed SetupBannedOptionsLists.
	/// </summary>
	[System.Serializable]
	public class MenuModes
	{
		// Fields
		public string modeName;
		public MenuBacker mainMenuMenuBacker;
		public string platformOverride;
		public List<string> allBannedOptions = new List<string>();
	}

	/// <summary>
	/// Art and text for one button name on a platform. Joypad and keyboard fields are chosen by the
	/// key's device, and the only flags hide the key on the other device.
	/// </summary>
	[System.Serializable]
	public class VisualButtons
	{
		// Fields
		public string buttonName;
		public bool isJoypadOnly;
		public bool isKeyboardOnly;
		public bool blockSpeechIcon;
		public Sprite buttonSpriteBacking;
		public Sprite optionalFacingSprite;
		public string optionalFacingText;


		public Sprite joypadSpriteBacking;
		public Sprite joypadOptionalFacingSprite;
		public string joypadOptionalFacingText;
		public string speechText;
		public float keyboardTextScaler;
		public float joypadTextScaler;
		public bool overrideTextColor;
		public Color textColor;
		public bool overrideTextAnchoredY;
		public float textAnchoredY;
	}
	

	/// <summary>
	/// Per-platform settings: allowed control schemes, banned modes and options, voice and twitch
	/// permission, joypad warning and button art.
	/// </summary>
	[System.Serializable]
	public class GamePlatforms
	{
		// Fields
		public string platformName;
		public List<string> allControlTypes = new List<string>();
		public List<string> allBannedModes = new List<string>();
		public List<string> allBannedOptions = new List<string>();
		public bool doesAllowTwitch;
		public bool doesAllowVoice;
		public bool doesShowJoypadWarning;
		public List<VisualButtons> allVisualButtons = new List<VisualButtons>();
	}

	[System.Serializable]
	public class PlatformBuildFiles
	{
		// Fields
		public string platformName;
		public List<string> additionalBuildFiles = new List<string>();
	}
	
	/// <summary>
	/// A queued banner entry; isSouls entries are shown last and only the last one is kept.
	/// </summary>
	[System.Serializable]
	public class CollectionPrompts
	{
		// Fields
		public string promptText;
		public bool isSouls;
		public float countdownTime;
	}


	/// <summary>
	/// A minimap breadcrumb; destroyTime doubles as its alpha and drops by 0.07 per later drop.
	/// </summary>
	[System.Serializable]
	public class BreadCrumbs
	{
		// Fields
		public GameObject breadCrumbObj;
		public float destroyTime;
		public Image breadCrumbImage;
	}
}
