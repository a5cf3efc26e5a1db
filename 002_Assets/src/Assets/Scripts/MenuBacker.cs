/*
 * Drives one selectable menu entry. Process splits a display name into its first character and the
 * rest, fills the labels, and stores the lowercased first character as activationString; it acts
 * only once per instance. Each frame, Update eases the icon backing scale, glow colour and text
 * colours toward active or inactive targets chosen by isActive, except on main-menu entries. Reset
 * applies those targets at once and sets isActive. Toggle entries also animate a tick whose scale
 * follows isToggleActive and whose height is bounced by ToggleDelayed.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuBacker : MonoBehaviour
{
  public List<string> OptionsNames = new List<string>();
  public GameManager myGameManager;
  public string baseName;
  public string translatedBaseName;
  public GameObject parentContainer;
  public GameObject moveContainer;
  public TextMeshProUGUI myText;
  public TextMeshProUGUI myTopText;
  public Image baseImage;
  public Image glowImage;
  public bool isActive;
  public bool isDisabled;

  /// <summary>
  /// Set at the end of Process, so any later call to Process does nothing.
  /// </summary>
  bool hasProcessed;
  public bool isMainMenu;
  public TextMeshProUGUI outerText;
  public string activationString;
  public bool isOptions;

  public Vector3 downOffset;
  public Vector3 upOffset;
  public float lerpSpeed;

  public GameObject myIcon;
  public GameObject myIconBacking;

  /// <summary>
  /// Target scale for the icon backing: 2 when active, 0 when inactive. Update eases toward it
  /// rather than setting it directly.
  /// </summary>
  float glowScale;
  public bool isRecommended;
  public GameObject recommendedTag;
  public TextMeshProUGUI recommendedText;

  [System.Serializable]
  public class ToggleBox
  {
    public GameObject myToggleObj;
    public GameObject toggleTick;
    public bool isToggleActive;
  }
  public bool isToggle;
  public ToggleBox myToggleBox;
  public float toggleOffset;
  public float toggleScale;

  void Start()
  {
    if (isToggle)
    {
      myToggleBox.myToggleObj.SetActive(isToggle);
      myToggleBox.toggleTick.SetActive(isToggle);
    }
  }

  public void ToggleTickbox()
  {
    myToggleBox.isToggleActive = !myToggleBox.isToggleActive;
    // Runs the coroutine by name. It sets the offset to 6, then -6, then 0 at 0.1 second steps,
    // which Update follows as a short wobble.
    StartCoroutine("ToggleDelayed");
  }

  IEnumerator ToggleDelayed()
  {
    toggleOffset = 6;
    yield return new WaitForSeconds(0.1f);
    toggleOffset = -6;
    yield return new WaitForSeconds(0.1f);
    toggleOffset = 0;
  }

  void Update()
  {
    if (myIconBacking)
    {
      // A factor of deltaTime * 12 moves the scale about 0.2 of the remaining distance per frame
      // at 60 fps.
      myIconBacking.transform.localScale = Vector3.Lerp(myIconBacking.transform.localScale, Vector3.one * glowScale, Time.deltaTime * 12);
    }

    if (recommendedTag)
    {
      recommendedTag.SetActive(isRecommended);
    }

    if (myTopText)
    {
      // This copy runs before the colour changes below, so the top text shows the colour from the
      // previous frame.
      myTopText.color = myText.color;
    }

    if (isToggle)
    {
      myToggleBox.myToggleObj.SetActive(true);
      myToggleBox.toggleTick.SetActive(true);
      if (myToggleBox.isToggleActive)
      {
        toggleScale = 1;
      } else {
        toggleScale = 0;
      }
      myToggleBox.toggleTick.transform.localScale = Vector3.Lerp(myToggleBox.toggleTick.transform.localScale, Vector3.one * toggleScale, Time.deltaTime * 35);
      // The tick and the toggle object both ease toward x = 70, with y taken from the current
      // toggleOffset.
      myToggleBox.toggleTick.transform.localPosition = Vector3.Lerp(myToggleBox.toggleTick.transform.localPosition, new Vector3(70, toggleOffset, 0), Time.deltaTime * 12);

      myToggleBox.myToggleObj.transform.localPosition = Vector3.Lerp(myToggleBox.myToggleObj.transform.localPosition, new Vector3(70, toggleOffset, 0), Time.deltaTime * 12);
    }

    // Main-menu entries skip the active/inactive styling here.
    if (!isMainMenu)
    {
      if (isActive)
      {
        glowScale = 2;
        if (myIcon)
        {
          myIcon.transform.localScale = Vector3.one * 1.2f;
        }
        if (glowImage)
        {
          glowImage.color = Color.Lerp(glowImage.color, new Color(1, 1, 1, 1), Time.deltaTime * 11);
        }
        myText.color = Color.white;
        outerText.color = Color.white;
      }
      else
      {
        glowScale = 0;
        if (myIcon)
        {
          myIcon.transform.localScale = Vector3.one * 0.4f;
        }
        if (glowImage)
        {
          glowImage.color = Color.Lerp(glowImage.color, new Color(0.3f, 0.3f, 0.3f, 1), Time.deltaTime * 11);
        }
        myText.color = new Color(0.5f, 0.5f, 0.5f, 1);
        outerText.color = new Color(0.5f, 0.5f, 0.5f, 1);
      }
    }
  }
  public void Reset(bool doesShow)
  {
    if (doesShow)
    {
      glowScale = 2;
      if (myIcon)
      {
        myIcon.transform.localScale = Vector3.one * 1.2f;
      }
      if (glowImage)
      {
        glowImage.color = new Color(1, 1, 1, 1);
      }
      // This second assignment replaces the first, so the glow ends fully transparent.
      if (glowImage)
      {
        glowImage.color = new Color(1, 1, 1, 0);
      }
      outerText.color = Color.white;
      myText.color = Color.white;
    }
    else
    {
      glowScale = 0;
      if (myIcon)
      {
        myIcon.transform.localScale = Vector3.one * 0.4f;
      }
      myText.color = new Color(0.5f, 0.5f, 0.5f, 1);
      outerText.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }
    // isActive is set last, so the next Update continues easing from the values set here.
    isActive = doesShow;
  }
  public void Process(string _fullName, GameManager _targGameManager)
  {
    if (!hasProcessed)
    {
      myGameManager = _targGameManager;

      // An empty name falls back to baseName.
      if (_fullName == "")
      {
        _fullName = baseName;
      }
      if (isRecommended)
      {
        // The recommended label is replaced by the lookup result for "word" and its current text.
        recommendedText.text = myGameManager.mySaveManager.ReturnLookup("word", recommendedText.text);
      }

      string firstString = "";
      string secondString = "";
      bool hasPlaced = true;
      // For example, "Play" gives firstString "P" and secondString "lay". An empty name leaves
      // both strings empty.
      foreach (var character in _fullName)
      {
        if (hasPlaced)
        {
          hasPlaced = false;
          firstString = character.ToString();
        }
        else
        {
          secondString += character.ToString();
        }
      }
      // Main-menu entries show the whole name in outerText. Other entries put the first letter in
      // myText and the rest in outerText. Both set activationString to "p" for "Play".
      if (isMainMenu)
      {
        activationString = firstString.ToLower();
        myText.text = "";
        outerText.text = firstString + secondString;
      }
      else
      {

        activationString = firstString.ToLower();
        myText.text = firstString;
        outerText.text = secondString;
      }
      if (glowImage)
      {
        // This is a single lerp step, so the glow moves only part of the way toward grey.
        glowImage.color = Color.Lerp(glowImage.color, new Color(0.3f, 0.3f, 0.3f, 1), Time.deltaTime * 11);
      }
      hasProcessed = true;
    }
  }
}
