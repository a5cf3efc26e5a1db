/*
 * Shows an NPC name banner and its effect objects, then removes them. Process records start
 * positions, sends the looked-up name to the text manager as world text, sets the subtitle and
 * starts DestroyEffect. Each frame Update eases the backing scale and subtitle alpha toward
 * textFader, drifts the name mount toward startPos + postOffset, and moves each listed object
 * toward its own target. DestroyEffect later drops textFader to zero, shrinks and destroys the
 * name letters, and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NPCEffect : MonoBehaviour
{
    public GameManager myGameManager;
    public TextMeshPro myNameText;
    public float destroyTime;

    public List<MoveableObject> allMoveableObjects = new List<MoveableObject>();

    public float startScale = 1;


    public Vector3 startPos;
    public Vector3 postOffset;

    public float textSpeed;

    public float endFadeTime;

    public float lightColor;


    public string npcName;
    public string npcNameSubText;
    public float showNPCDelay;

    private Quaternion rotationBlend;
    private Vector3 blendLerp;
    private Vector3 backingBaseScale;

    public Renderer myTextBacking;
    public GameObject nameMountObj;
    public GameObject backingEffect;
    private float textFader;
    private float textFaderLerp;


    [System.Serializable]
    public class MoveableObject
    {
        public GameObject myObj;
        public Vector3 startPos;
        public Vector3 postOffset;
        public float moveSpeed;
        public Vector3 postRot;
        public Vector3 addRot;
        public float rotSpeed;
    }

    public void Process()
    {
        startPos = nameMountObj.transform.position;
        // The shared letter list is emptied first so the teardown later only touches letters
        // gathered after this call.
        myGameManager.myTextManager.npcNameList.Clear();
        backingBaseScale = backingEffect.transform.localScale;
        myGameManager.myTextManager.AddWorldText(myGameManager.mySaveManager.ReturnLookup("sentence", npcName), nameMountObj,"npcname",null);
        myNameText.text = myGameManager.mySaveManager.ReturnLookup("sentence", npcNameSubText);
        foreach(MoveableObject m in allMoveableObjects)
        {
            m.startPos= m.myObj.transform.position;
        }

        // Until this is set, textFader and textFaderLerp are zero, so the backing and subtitle
        // start hidden and then ease in.
        textFader = 1f;

        StartCoroutine(DestroyEffect());
    }

    IEnumerator DestroyEffect()
    {
        yield return new WaitForSeconds(destroyTime);

        foreach (AnimatedLetter a in myGameManager.myTextManager.npcNameList)
        {
            a.baseScale = Vector3.zero;
        }
        textFader = 0f;

        yield return new WaitForSeconds(2f);


        // Letters are copied out before the shared list is cleared; entries already destroyed test
        // false and are skipped.
        List<GameObject> objList = new List<GameObject>();
        foreach (AnimatedLetter a in myGameManager.myTextManager.npcNameList)
        {
            if (a)
            {
                objList.Add(a.gameObject);
            }
        }
        myGameManager.myTextManager.npcNameList.Clear();
        foreach(GameObject g in objList)
        {
            Destroy(g);
        }

        gameObject.SetActive(false);
    }




    private void Update()
    {
        endFadeTime -= Time.deltaTime;

        // Exponential ease: at 60 frames per second each frame closes about 42% of the gap (25 /
        // 60).
        textFaderLerp = Mathf.Lerp(textFaderLerp, textFader, Time.deltaTime * 25f);
        backingEffect.transform.localScale = backingBaseScale * textFaderLerp;
        myNameText.color = new Color(0f, 0f, 0f, textFaderLerp);


        if (endFadeTime<0)
        {
            // Once endFadeTime runs out, textSpeed decays toward zero, so the mount's drift slows
            // to a stop.
            textSpeed = Mathf.Lerp(textSpeed, 0, Time.deltaTime * 0.5f);
        }
        nameMountObj.transform.position = Vector3.Lerp(nameMountObj.transform.position, startPos + postOffset, Time.deltaTime * textSpeed);

        foreach (MoveableObject m in allMoveableObjects)
        {
            Vector3 fullPos = m.startPos + m.postOffset;
            // Objects with no speed, or whose target sums to the origin, stay put.
            if (m.moveSpeed>0&&fullPos!=Vector3.zero)
            {
                m.myObj.transform.position = Vector3.MoveTowards(m.myObj.transform.position, fullPos, Time.deltaTime * m.moveSpeed);
                m.myObj.transform.rotation=Quaternion.RotateTowards(m.myObj.transform.rotation, Quaternion.Euler(m.postRot), Time.deltaTime*m.rotSpeed);

                // The target rotation advances by addRot every frame, so RotateTowards keeps
                // chasing a moving angle.
                m.postRot += m.addRot;
            }
        }
    }
}
