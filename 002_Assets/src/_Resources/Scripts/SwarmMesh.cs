/*
 * Moves one character of a swarm toward a point around centerObject, and turns viewController
 * toward the world camera each frame. SlowLoop picks a new random offset at a random interval.
 * Update eases position and scale toward their targets. Hit and HitUpwards shrink the object to
 * nothing while throwing it further out.
 */
using UnityEngine;

public class SwarmMesh : MonoBehaviour
{
    public GameManager myManager;
    public GameObject viewController;
    public TMPro.TextMeshPro myText;
    public float baseScale = 0.2f;
    public float startCooldown = 1f;

    public GameObject centerObject;
    public Vector3 centerOffset;
    public float lerpSpeed;
    public Vector3 randomOffset;
    public float randomOffsetAmount;

    public string myChar;

    public float hitCooldown;
    public bool isHitCooldown;  
    public float targetScale;

    public float yHeightExpander;
    public float additionalYAdder;

    public bool hasSetHeight;
    public bool doesSnapY; //just for libbies
    private float additionalOffset = 1f;
    public Vector3 additionalFleeOffset;

    // Start is called before the first frame update
    void Start()
    {
        float randTime = Random.Range(0.8f, 1.5f);
        // The same random time is used for the first call and for the repeat interval, so swarm
        // members re-target out of step with each other.
        InvokeRepeating("SlowLoop", randTime, randTime);

        lerpSpeed = Random.Range(0.5f, 1.5f);
        targetScale = baseScale;
        startCooldown = 1f;
    }

    public void Hit()
    {
        targetScale = 0f;
        // Multiplies the combined offset by 10 in Update, so the character flies outward while
        // scaling down.
        additionalOffset = 10f;
    }

    public void HitUpwards()
    {
        targetScale = 0f;
        additionalOffset = 2f;
        additionalFleeOffset = new Vector3(0f, Random.Range(1f, 2f), 0f);
    }

    void SlowLoop()
    {
        float mySnapedy = 2f;

        if (doesSnapY)
        {
            mySnapedy = 2f;
        }


        float off = randomOffsetAmount;

        // With randomOffsetAmount 1 and yHeightExpander 0, x and z land within ±1.5, and y within
        // ±0.3, of the center offset.
        randomOffset = new Vector3(Random.Range(-off, off) * 1.5f, Random.Range(-off, off) * (0.6f + yHeightExpander) / mySnapedy, Random.Range(-off, off) * 1.5f);
        
    }

    public void UpdateCooldown(float _amount)
    {
       
            hitCooldown -= _amount;
        
    }
        // Update is called once per frame
        void Update()
    {
        if (myManager)
        {
            viewController.transform.LookAt(myManager.worldCamera.transform.position);

            if (myManager.mySaveManager && !myManager.mySaveManager.turnBased)
            {
                // In real-time mode hitCooldown drains at 0.15 per second; otherwise only
                // UpdateCooldown lowers it.
                hitCooldown -= Time.deltaTime * 0.15f;
            }

            isHitCooldown = false;
            startCooldown -= Time.deltaTime;

            float speedOff = 0f;

            if (startCooldown > 0)
            {
                // For the first second the lerp factor is so large that the character jumps
                // straight to its place.
                speedOff = 1000f;

                

            }

            if (centerObject && myManager)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * targetScale, Time.deltaTime);

                float camPos = centerObject.transform.position.y;

                if (doesSnapY)
                {
                    // Snapping ties the height to the camera, 0.2 below it, and the vertical
                    // offset is quartered below.
                    camPos = myManager.myCameraObj.transform.position.y - 0.2f;
                }

                Vector3 additionOffsetPos = (centerOffset + randomOffset) * additionalOffset;

                if (doesSnapY)
                {
                    additionOffsetPos = new Vector3(additionOffsetPos.x, additionOffsetPos.y / 4f, additionOffsetPos.z);
                }

                transform.position = Vector3.Lerp(transform.position, new Vector3(centerObject.transform.position.x, camPos - (additionalYAdder) / 3f, centerObject.transform.position.z) + additionOffsetPos + additionalFleeOffset, Time.deltaTime * (lerpSpeed + speedOff));
            }

        }
        
    }
}
