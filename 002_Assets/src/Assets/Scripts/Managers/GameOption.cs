// One row of the options menu: its name, the chosen slider value or typed text, and its texts and headers.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOption : MonoBehaviour
{
    public string optionName;
    public MenuManager myMenuManager;
    public MenuBacker myBacker;
    public OptionsSlider mySlider;
    public int currentlySelectedOption;
    public bool isStringOnly;
    public TMP_InputField myInput;
    public string optionalSaveString = "";
    public TextMeshProUGUI myOptionText;
    public bool useButton;
    public string useText;
    public TextMeshProUGUI myUseText;
    public string warningText;
    public TextMeshProUGUI myWarningText;
    public bool isTopHeader;
    public List<TopHeader> allTopHeaders = new List<TopHeader>();
    public bool hasProcessed;
    public int optionYPos;
    public Vector3 startPos;
    public float additionalYSpacing;

    /// <summary>
    /// Serializable so the headers can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class TopHeader
    {
        public string myHeaderName;
        public TextMeshProUGUI topHeaderText;
        public GameObject topHeaderMesh;
        public Image backingImage;
    }

    /// <summary>
    /// Records the local position the row starts with.
    /// </summary>
    void Awake()
    {
        startPos = transform.localPosition;
    }

    /// <summary>
    /// Refreshes the row's highlight and, for a text option, saves a changed entry.
    /// </summary>
    public void Select()
    {
        if (mySlider)
        {
            // Only the node whose myID equals currentlySelectedOption is marked and shown at full
            // alpha while the rest go transparent; with currentlySelectedOption 2 and nodes 0 to
            // 3, only node 2 is lit, and a value matching no node lights none.
            foreach (OptionsSlider.optionsNode node in mySlider.allOptionsNodes)
            {
                node.isSelected = node.myID == currentlySelectedOption;
                node.allHighlights.color = new Color(1f, 1f, 1f, node.isSelected ? 1f : 0f);
            }
        }
        // Saves only when the typed text differs from the last saved string, so selecting again
        // without an edit writes nothing.
        if (isStringOnly && myInput && myInput.text != optionalSaveString)
        {
            // Stored before UpdateOptions runs, so the option handed to the save manager already
            // carries the new text.
            optionalSaveString = myInput.text;
            myMenuManager.myGameManager.mySaveManager.UpdateOptions(this);
        }
    }
}
