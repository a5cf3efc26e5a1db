/*
 * Holds an English name, a native name and a text component reference, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TextValues : MonoBehaviour
{
    public string ENGName;
    public string nativeName;
    public TextMeshProUGUI myText;
}
