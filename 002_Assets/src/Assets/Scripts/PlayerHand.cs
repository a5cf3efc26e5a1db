// A party member's first-person hand: its animator, the mounts spells spawn from, shown weapon extras and its eased height.
using System.Collections.Generic;
using UnityEngine;

public class PlayerHand : MonoBehaviour
{
    public Animator myAnimator;
    public GameObject weaponMount;
    public GameObject effectsMount;
    public List<GameObject> fingerNodes = new List<GameObject>();
    public GameObject myEnemyLookTarget;
    public List<GameObject> allWeaponExtras = new List<GameObject>();
    public float verticalHandOffset;
    public float verticalHandLerp;
    public float handLerpSpeed = 8f;

    void Update()
    {
        // Each frame closes a share of the gap to verticalHandOffset: at handLerpSpeed 8 and a
        // 0.02 s frame, a gap of 1 shrinks by 0.16; Lerp caps the share at 1, so a long frame
        // snaps.
        verticalHandLerp = Mathf.Lerp(verticalHandLerp, verticalHandOffset, Time.deltaTime * handLerpSpeed);
    }

    public void Impact()
    {
        // Jumps straight to the offset, skipping the easing Update does.
        verticalHandLerp = verticalHandOffset;
    }

    public void ShowWeapon(string _extraName)
    {
        foreach (GameObject extra in allWeaponExtras)
        {
            // Only extras named exactly _extraName stay active; an unknown name hides them all.
            extra.SetActive(extra.name == _extraName);
        }
    }

    public void KickFoot()
    {
        if (myAnimator)
        {
            myAnimator.SetTrigger("isKicking");
        }
    }
}
