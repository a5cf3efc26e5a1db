/*
 * Animates a token that begins 10 units above its start position; while isActive is set it eases
 * down to a slightly jittered rest point and shrinks toward 0.8 scale, and when cleared it drifts
 * back up.
 */
using UnityEngine;

public class CounterToken : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 additionalPosTarg;
    public bool isActive;
    public Animator myAnimator;
    public bool isIdle;
    public bool isPeel;

    private void Start()
    {
        startPos = transform.position;
        additionalPosTarg = startPos;

        //Raise it
        transform.position += new Vector3(0, 10, 0);

        // The jitter target changes once per second, starting after one second, not every frame.
        InvokeRepeating("SlowLoop", 1f, 1f);
    }

    void SlowLoop ()
    {
        if (isActive)
        {
            //Set default position
            additionalPosTarg = startPos + new Vector3(
            Random.Range(-0.002f, 0.002f),
            Random.Range(-0.002f, 0.002f),
            Random.Range(-0.001f, 0.001f));
        }
    }

    void Update()
    {
        //Bool
        myAnimator.SetBool("isIdle", isIdle);
        myAnimator.SetBool("isPeel", isPeel);

        if (isActive == true)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * 0.8f, Time.deltaTime * 2f);

            // Lerping by deltaTime each frame eases exponentially toward the target; the raised
            // branch uses a 0.2 factor, so rising is slower than settling.
            transform.position = Vector3.Lerp(transform.position, additionalPosTarg, Time.deltaTime);

        }
        else
        {
            //Raise it
            transform.position = Vector3.Lerp(transform.position, additionalPosTarg + new Vector3(0, 10, 0), Time.deltaTime * 0.2f);
        }
    }
}
