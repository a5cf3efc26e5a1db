// The makers' on-screen performance panel, shown and hidden from the debug menu: the frame rate and frame time, updated while shown.
using System.Globalization;
using TMPro;
using UnityEngine;

public class AGGamePerfStats : MonoBehaviour
{
    public TextMeshProUGUI myText;

    void Update()
    {
        float frameTime = Time.unscaledDeltaTime;
        myText.text = "FPS: " + Mathf.Round(1f / frameTime) + ", frame: " + (frameTime * 1000f).ToString("0.0", CultureInfo.InvariantCulture) + " ms";
    }
}
