/*
 * Pulls a spirit orb toward the game manager's orb target and, on arrival, credits its soulGain to
 * the mana container. Update speeds up the lerp and lowers the material's _Fader each frame;
 * within one unit it sets isKilling, which stops Update, and schedules Kill 0.1 s later to update
 * the counter, pulse, unregister and destroy the orb.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrbSpirit : MonoBehaviour
{
    public GameManager myGameManager;

    public Rigidbody myRigid;
    public bool isKilling;
    public float speedLerp;

    public Renderer myRend;
    public float myFade=1f;

    public int soulGain;
    // Update is called once per frame
    void Update()
    {
        if (!isKilling)
        {
            transform.position = Vector3.Lerp(transform.position, myGameManager.orbLerpObject.transform.position, Time.deltaTime * speedLerp);
            speedLerp += Time.deltaTime * 15f;

            if (Vector3.Distance(myGameManager.orbLerpObject.transform.position, transform.position) < 1f)
            {
                isKilling = true;

                Invoke("Kill", 0.1f);
            }

            myFade -= 1f * Time.deltaTime;
            myRend.material.SetFloat("_Fader", myFade);
        }
    }


    

    private void Kill()
    {
        if (myGameManager)
        {
            myGameManager.myManaContainer.myCount += soulGain;
            myGameManager.myManaContainer.UpdateCounter(0);
            myGameManager.myManaContainer.WhitePulse();
            myGameManager.allOrbSpirits.Remove(this);
            Destroy(gameObject);
        }
    }
}
