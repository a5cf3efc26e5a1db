using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : MonoBehaviour
{
    public UnityEngine.UI.Text text;
    private float timer = 0f;
    // Update is called once per frame
    void Update()
    {
        if (timer <= 0)
        {
            text.text = Mathf.Round(1f / Time.deltaTime).ToString();
            timer = 0.25f; //change this to speed up/slow down the counter updates
        }
        else
        {
            timer -= Time.deltaTime;
        }
    }
}
