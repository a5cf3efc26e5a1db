/*
 * Builds one clickable option cell per translated string from a prefab, then tunes the row
 * spacing. For each cell it stores the two highlight images in allOptionsNodes, gives the cell's
 * RaycastMouse a menu-wide ID and its column index, and points it back at this slider. The
 * prefab's children are read by position: 0 and 1 are highlight images, 2 the label, 3 the
 * collider and RaycastMouse.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsSlider : MonoBehaviour
{
    public List<string> allSliderOptions=new List<string>();
    public List<string> allTranslatedOptions = new List<string>();
    public GameObject mySlider;
    public GameObject sliderPrefab;
    public GameOption myOptions;
    private HorizontalLayoutGroup myGroup;
    public bool doesUseColor;
    [System.Serializable]
    public class optionsNode
    {
        public string optionsNodeName;
        public Image allHighlights;
        public Image allHighlightObjs;
        public int myID;
        public bool isSelected;
    }
    public List<optionsNode> allOptionsNodes= new List<optionsNode>();

    public void Process()
    {
        int counter = 0;
        foreach (string s in allTranslatedOptions)
        {
            GameObject newSlider = Instantiate(sliderPrefab.gameObject);
            TextMeshProUGUI text = newSlider.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
            Image mainImage = newSlider.transform.GetChild(0).GetComponent<Image>();
            Image mainImageObj = newSlider.transform.GetChild(1).GetComponent<Image>();
            BoxCollider newCollider = newSlider.transform.GetChild(3).GetComponent<BoxCollider>();
            RaycastMouse rayMouse = newSlider.transform.GetChild(3).GetComponent<RaycastMouse>();

            mainImage.color = new Color(1f, 1f, 1f, 0f);

            optionsNode newNode = new optionsNode();
            newNode.allHighlights=mainImage;
            newNode.allHighlightObjs=mainImageObj;
            // The node name comes from the save manager lookup, while the label below shows the
            // raw string uppercased.
            newNode.optionsNodeName=myOptions.myMenuManager.myGameManager.mySaveManager.ReturnLookup("word",s).ToUpper();
            newNode.myID=counter;
            allOptionsNodes.Add(newNode);

            // The menu manager's counter rises once per cell, so IDs stay distinct across every
            // slider built from the same menu.
            rayMouse.optionsID = myOptions.myMenuManager.sliderOptionID;
            rayMouse.optionsXPos= counter;
            myOptions.myMenuManager.sliderOptionID++;
            rayMouse.mySlider=this;
            rayMouse.isOptions = true;


            text.text=s.ToUpper();
            newSlider.transform.localPosition = new Vector3(transform.position.x + counter * 5, transform.position.y, 0);
            // With worldPositionStays false, the local position set just above is kept under the
            // new parent.
            newSlider.transform.SetParent(transform, false);
            newSlider.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-1.2f, 1.2f)));
            RectTransform rect=newSlider.GetComponent<RectTransform>();
            newCollider.size = new Vector3(rect.sizeDelta.x, rect.sizeDelta.y, 1) / 4f;
            counter++;

        }
        myGroup=gameObject.GetComponent<HorizontalLayoutGroup>();
        if (myGroup)
        {
            // Fewer cells get wider spacing: 2 cells give (45 - 10) / 3 ≈ 11.7, plus 10 makes ≈
            // 21.7; nine or more give 0 before any bonus.
            float spacingChange = Mathf.Clamp(45 - (counter * 5), 0, 100)/3f;
            if (counter == 1)
            {
                spacingChange += 25;
            }
            if (counter == 2)
            {
                spacingChange += 10;
            }
            if (counter == 3)
            {
                spacingChange += 5;
            }

            myGroup.spacing = spacingChange;
        }

    }
}
