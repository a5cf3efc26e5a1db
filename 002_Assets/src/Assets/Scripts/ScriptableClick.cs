/*
 * Forwards a click on this object's Button to its ScriptHelper, passing itself so the helper can
 * read its text.
 */
using TMPro;
using UnityEngine;

public class ScriptableClick : MonoBehaviour
{
    public UnityEngine.UI.Button yourButton;
    public ScriptHelper myScriptHelper;

    void Start()
    {
        transform.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(TaskOnClick);
    }

    void TaskOnClick()
    {
        myScriptHelper.ProcessClick(this);
    }
}
