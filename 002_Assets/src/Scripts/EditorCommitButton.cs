// A level editor panel: the text fields, sliders and toggles that show and edit a node's values.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditorCommitButton : MonoBehaviour
{
    public List<TMP_InputField> allTextFields = new List<TMP_InputField>();
    public List<Slider> mySliders = new List<Slider>();
    public List<Toggle> myToggles = new List<Toggle>();
}
