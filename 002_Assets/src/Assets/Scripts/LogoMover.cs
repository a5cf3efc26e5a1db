using UnityEngine;
using UnityEngine.UI;

public class LogoMover : MonoBehaviour
{
    public Vector2 startPos;
    public Vector2 moveTarg;
    public float moveSpeed;
    public bool doesMove;
    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (doesMove)
        {
            transform.localPosition = Vector2.Lerp(transform.localPosition, startPos + moveTarg,Time.deltaTime * moveSpeed);
        }
    }
}
