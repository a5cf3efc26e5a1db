/*
 * Makes a title letter bob vertically: once per second a new target offset is drawn, and every
 * frame the letter eases from its start position toward it with a factor of half the frame time.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class TitleLetter : MonoBehaviour
{
    public Vector3 startPos;
    public float yOffset;
    public float yOffsetLerp;
    public GameObject myLetter;
    public bool isLeft;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;

        InvokeRepeating("SlowLoop", 1f, 1f);

        myLetter.gameObject.SetActive(true);
    }

    void SlowLoop()
    {
        if (isLeft)
        {
            // Left letters range from -0.6 to 0, right ones from -0.3 to 0.3.
            yOffset = Random.Range(-.3f, .3f) - .3f;
        }
        else
        {
            yOffset = Random.Range(-.3f, .3f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        yOffsetLerp = Mathf.Lerp(yOffsetLerp, yOffset, Time.deltaTime * .5f);
        transform.position = startPos + new Vector3(0, yOffsetLerp, 0);
    }
}
