/*
 * Decides on start whether this object stays active by running checks in order against the game
 * manager's save flags, the current backdrop's biome, the saved quality and a random roll. Only
 * the flag check can also turn the object back on; the later checks can only turn it off, so any
 * one of them that fails wins. When dynamic, the object then sways: a once-per-second loop picks a
 * random angle offset, Update eases the rotation toward the start angle plus that offset, and
 * ColliderPush raises a push factor that then decays back to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fauna : MonoBehaviour
{
    public GameManager myGameManager;
    public List<RenderObject> allRenderObjects = new List<RenderObject>();
    [Header("Fauna Hide/Show Check")]
    public List<string> allBiomes = new List<string>();
    public bool doesHideOnBiome;

    [Header("Hide/Show Check")]
    public List<string> allChecks = new List<string>();
    public bool doesHideOnCheckSuccess;
    public bool doesUseHideShowCheck;

    [Header("DoesHideAtRandom")]
    public bool doesHideOnRandom;
    public int hideChance;

    [Header("Quality Check")]
    public bool doesCheckQuality;
    public int myMinQuality;
    public bool isGreaterToHide;
    int quality;

    [Header("Dynamic Movement")]
    public bool isDynamic;
    public Vector3 startAngle;
    public Vector3 addAngle;
    public float maxAnglePush;
    public float currentColliderPush;
    public float rotationSpeed;
    public float impactPushAmount;


    // Start is called before the first frame update
    void Start()
    {
        //Set Defines
        this.myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
        this.startAngle = this.transform.eulerAngles;

        if (this.myGameManager)
        {
            if (doesUseHideShowCheck)
            {
                // Stays true only if every flag in allChecks is set, so an empty list counts as a
                // hit.
                bool wasHit = true;

                foreach (string check in allChecks)
                {
                    if (!myGameManager.mySaveManager.CheckFlag(check))
                    {
                        wasHit = false;
                        break;
                    }
                }

                if (wasHit)
                {
                    this.gameObject.SetActive(!doesHideOnCheckSuccess);
                }
                else
                {
                    // On a miss the object is active exactly when doesHideOnCheckSuccess is set,
                    // so this branch can re-enable the object.
                    this.gameObject.SetActive(doesHideOnCheckSuccess);
                }



            }
            //Hide on biome;
            if (doesHideOnBiome)
            {
                if (myGameManager.myWorldManager.myCurrentBackdrop)
                {
                    // Both sides are lowercased, so the biome match ignores case. With no current
                    // backdrop, the biome check is skipped.
                    string biomeNameLow = myGameManager.myWorldManager.myCurrentBackdrop.biomeName.ToLower();
                    bool isBiomeAllowed = false;
                    foreach (string myBiome in this.allBiomes)
                    {
                        if (myBiome.ToLower() == biomeNameLow)
                        {
                            isBiomeAllowed = true;
                            break;
                        }
                    }

                    if (!isBiomeAllowed)
                    {
                        this.gameObject.SetActive(false);
                    }
                }
            }
            if (doesCheckQuality)
            {
                this.quality = myGameManager.mySaveManager.quality;
                // Both branches hide on equality. For example, with myMinQuality 2 and quality 2,
                // the object hides in either mode.
                if (isGreaterToHide)
                {
                    if (myMinQuality >= quality)
                    {
                        this.gameObject.SetActive(false);
                    }

                }
                else
                {
                    if (myMinQuality <= quality)
                    {
                        this.gameObject.SetActive(false);
                    }
                }
            }

            // Runs even if an earlier check has just hidden the object.
            foreach (RenderObject renderObject in allRenderObjects)
            {
                myGameManager.myWorldManager.ProcessRenderObject(renderObject);

            }

            if (doesHideOnRandom)
            {
                // The integer Range gives 0 to 99, so a hideChance of 25 hides on 25 of 100
                // values, 0 never hides and 100 always hides.
                int myRandomTest = UnityEngine.Random.Range(0, 100);
                if (myRandomTest < this.hideChance)
                {
                    this.gameObject.SetActive(false);
                }
            }
        }

        if (isDynamic)
        {
            // The first swing comes after one second, then one every second.
            InvokeRepeating("SlowLoop", 1f, 1f);
        }
       
    }

    void SlowLoop()
    {
        PushRotation();
    }

    void PushRotation()
    {
        // The push factor widens the range. For example, maxAnglePush 5 with push 1 gives offsets
        // in [-6, 6] on each axis.
        float baseMax = maxAnglePush + currentColliderPush;
        addAngle = new Vector3(UnityEngine.Random.Range(-baseMax, baseMax), UnityEngine.Random.Range(-baseMax, baseMax), UnityEngine.Random.Range(-baseMax, baseMax));

    }

    // Update is called once per frame
    void Update()
    {
        if (this.isDynamic)
        {

            if (this.myGameManager)
            {
                // The lerp speed also scales with currentColliderPush, so the object turns faster
                // right after an impact.
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(startAngle + addAngle), Time.deltaTime * rotationSpeed * currentColliderPush);

            }

            // Eases the push factor back toward 1 after an impact raises it.
            this.currentColliderPush = Mathf.Lerp(currentColliderPush, 1f, Time.deltaTime * 5f);
        }
    }

    public void ColliderPush()
    {
        if (isDynamic)
        {
            currentColliderPush = this.impactPushAmount;
            // Picks a new, wider target at once instead of waiting for the next SlowLoop.
            PushRotation();
        }
    }

}
