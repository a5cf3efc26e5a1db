// A level editor panel: the text fields, sliders and toggles that show and edit a node's values; its commit button sends them as its event.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditorCommitButton : MonoBehaviour
{
    public List<TMP_InputField> allTextFields = new List<TMP_InputField>();
    public List<Slider> mySliders = new List<Slider>();
    public List<Toggle> myToggles = new List<Toggle>();
    public string eventName;
    public EditManager myEditManager;

    public void Commit()
    {
        myEditManager.ProcessEvent(eventName, allTextFields.Select(_f => _f.text).ToList(), myToggles.Select(_t => _t.isOn).ToList(), mySliders.Select(_s => _s.value).ToList());
    }
}
