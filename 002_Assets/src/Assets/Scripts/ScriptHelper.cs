/*
 * Shows a popup of clickable text options over an input field, spawning one link per string from a
 * prefab and pointing each back to this helper. Picking a link copies its text into the edit
 * manager's current input and hides the popup. Start hides the menu, so it appears only once Show
 * is called.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScriptHelper : MonoBehaviour
{
    public GameManager myGameManager;
    public EditManager myEditManager;
    public bool isActive;
    public GameObject subMenu;
    public GameObject scriptClickPrefab;
    public GameObject clickContainer;
    public List<GameObject> allClickables = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        Hide();
    }

    public void Show(TMP_InputField _curr, List<string> allText)
    {
        transform.position = _curr.transform.position;
        subMenu.SetActive(true);
        isActive = true;

        //clears exisiting links
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (GameObject rl in allClickables)
            toDestroy.Add(rl);
        allClickables.Clear();
        foreach (GameObject rl in toDestroy)
            Destroy(rl);

        //populates new links
        foreach (string l in allText)
        {
            GameObject newClickLink = Instantiate(scriptClickPrefab.gameObject);
            TextMeshProUGUI newClickText = newClickLink.GetComponent<TextMeshProUGUI>();
            // Each link needs this back-reference so its button click reaches ProcessClick.
            newClickLink.GetComponent<ScriptableClick>().myScriptHelper = this;
            newClickText.text = l;
            // Setting transform.parent keeps the world transform, so local position, scale and
            // rotation are reset to sit each link at the container's origin at unit scale.
            newClickLink.transform.parent = clickContainer.transform;
            newClickLink.transform.localPosition = Vector3.zero;
            newClickLink.transform.localScale = Vector3.one;
            newClickLink.transform.localEulerAngles = Vector3.zero;

            allClickables.Add(newClickLink);
        }
    }

    public void ProcessClick(ScriptableClick _targ)
    {
        TextMeshProUGUI newClickText = _targ.gameObject.GetComponent<TextMeshProUGUI>();
        string combinedString = newClickText.text;

        // This overwrites the whole text of the edit manager's current input; the field passed to
        // Show is used only for placement.
        myEditManager.currentInput.text = combinedString;
        Hide();
    }

    public void Hide()
    {
        subMenu.SetActive(false);
        isActive = false;
    }
}
