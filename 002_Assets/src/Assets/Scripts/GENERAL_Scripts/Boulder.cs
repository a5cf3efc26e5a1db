/*
 * Rolls a rigidbody boulder once Activate is called and runs a list of events when it touches the
 * player. Activate turns off kinematic mode and starts a looping sound. From then on, Update adds
 * an impulse along the container's forward each frame and plays a one-shot idle clip whenever the
 * source falls silent. The first qualifying player contact runs each non-empty event step in
 * order, plays the kill sound and hides the boulder, which also stops Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class Boulder : MonoBehaviour
{
    public GameManager myGameManager;
    public CollectionContainer myContainer;
    public Rigidbody myRigid;
    public Vector3 forceDir;
    public float forceStrength;
    public bool canActivate;
    bool hasActivated;

    public AudioSource myAudioSource;
    public AudioSource myLoopSource;
    public string idleSoundPool;
    public string idlePool;
    public string killPool;

    public List<string> allEventSteps = new List<string>();
    // Start is called before the first frame update
    void Start()
    {
        // Update and OnTriggerEnter rely on this lookup; GetComponent throws if no object named
        // GAME_MANAGER exists.
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (myGameManager && canActivate)
        {
            // An impulse is added every frame, not once, so speed keeps growing: with mass 1 and
            // strength 2, each frame adds 2 units per second of velocity.
            myRigid.AddForce(myContainer.transform.forward * forceStrength, ForceMode.Impulse);

            if (!myAudioSource.isPlaying)
            {
                AudioClip myClip = myGameManager.myAudioManager.ReturnPoolAudio(idlePool);

                if (myClip)
                {
                    myAudioSource.PlayOneShot(myClip);
                }
            }
        }
    }

    public void Activate()
    {
        canActivate = true;
        myRigid.isKinematic = false;

        if (myGameManager && myGameManager.myAudioManager)
        {
            AudioClip myClip = myGameManager.myAudioManager.ReturnPoolOrGeneric(idleSoundPool);

            if (myClip)
            {
                myLoopSource.clip = myClip;
                myLoopSource.Play();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // hasActivated limits this to one hit, and contact counts only while IsBlockedCheck
        // returns false.
        if (other.tag == "Player" && !hasActivated && !myGameManager.IsBlockedCheck(true, true))
        {
            print("boulder hit!");

            for (int i = 0; i < allEventSteps.Count; i++)
            {
                if (allEventSteps[i] != "")
                {
                    myGameManager.myEventManager.ProcessEvent(allEventSteps[i]);
                }
            }

            AudioClip myClip = myGameManager.myAudioManager.ReturnPoolAudio(killPool);

            if (myClip)
            {
                myAudioSource.Stop();
                myAudioSource.PlayOneShot(myClip);
            }

            hasActivated = true;
            canActivate = false;

            gameObject.SetActive(false);
        }
    }
}
