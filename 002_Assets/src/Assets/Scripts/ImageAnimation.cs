// A flipbook on a UI image: StartAnim shows it and plays its frames once, then hides it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageAnimation : MonoBehaviour
{
    public Image myImage;
    public List<Sprite> allFrames = new List<Sprite>();
    public float framesPerSecond = 24f;
    float frameTimer;
    bool isPlaying;

    /// <summary>
    /// Restarts from the first frame even if a play is already running, and re-shows the object.
    /// </summary>
    public void StartAnim()
    {
        frameTimer = 0;
        isPlaying = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        // Truncating the timer picks the frame. At 24 fps, 0.5 s elapsed gives frame 12. An empty
        // list hides the object on the first Update.
        int frame = (int)frameTimer;
        if (frame >= allFrames.Count)
        {
            isPlaying = false;
            gameObject.SetActive(false);
            return;
        }
        if (myImage)
        {
            myImage.sprite = allFrames[frame];
        }
        frameTimer += Time.deltaTime * framesPerSecond;
    }
}
