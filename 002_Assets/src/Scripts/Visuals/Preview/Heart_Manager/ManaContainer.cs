/*
 * Shows a counter clamped to 0–999 as 3D digit objects and animates the orb that holds them.
 * Public calls such as Collect, SubtractCount, Pulse, WhitePulse, CardHit and CardHeal set the
 * shared target fields targetScale, backingScale and orbAdder, and coroutines restore them after
 * short waits. Update never jumps to these targets but eases scale, halo size, shader value and
 * rotation toward them every frame. Because all coroutines write the same fields, overlapping
 * calls overwrite each other and the last write wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ManaContainer : MonoBehaviour {

    public GameManager myGameManager;
    public GameObject meshContainer;
    public bool isMainContainer;
    public bool isCardGamePlayer;
    public bool isCardGameEnemy;
    public bool doesBlockStartScale;

    public List<Vector3> allRotTargets = new List<Vector3>();

    public List<GameObject> allTextMounts = new List<GameObject>();
    public Vector3 currRotTarget;
    public GameObject myHalo;
    public Vector3 myHaloRot;
    public GameObject myWordMount;
    public GameObject currMount;
    /// <summary>
    /// Resting value is 0.4 and pulses raise it to 0.5; it is multiplied by baseScaler and
    /// outOfSoulsScale in Update.
    /// </summary>
    float targetScale;

    /// <summary>
    /// Eased copy of orbAdder that is actually sent to the shader, so shader changes fade in rather
    /// than snap.
    /// </summary>
    float orbAdderLerp;


    public List<numberCounter> allNumbs = new List<numberCounter>();
    #region Monobehaviours

    Vector3 baseRot;
    Vector3 baseRotLerp;
    public int myCount;

    float backingScale;
    public float baseScaler;

    public Vector3 basePos;
    public float heightOffset;
    public Renderer orbRenderer;
    /// <summary>
    /// Target for the shader's "_adder" value: -1.1 at rest, 1.3 or 1.4 during a pulse.
    /// </summary>
    float orbAdder;


    public bool isOutOfSouls;
    float outOfSoulsScale;

    public GameObject worldLerpTarget;
    public GameObject negativeIcon;
    public bool neverPulse;



    void Start() {

        // Set before the first Update so the orb starts from its resting shader value.
        orbAdder = -1.1f;

        // When start scale is blocked, targetScale stays at its default 0, so the mesh stays
        // shrunk until a later call gives it a size.
        if (!doesBlockStartScale) {
            targetScale = 0.4f;
        }

        // Captured once here, so the main container's hover height in Update is always measured
        // from its position at Start.
        basePos = transform.position;
        GetTarget();
        UpdateCounter(0);
        // Invoked by name after 1 second and then once per second, so renaming SlowLoop silently
        // stops the wobble.
        InvokeRepeating("SlowLoop",1f,1f);
    }


    /// <summary>
    /// Only the main container gets a new random tilt of up to ±5° per axis; for others baseRot
    /// stays zero.
    /// </summary>
    void SlowLoop() {

        if (isMainContainer) {
            baseRot = new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f));
        }
    }

    public void GetTarget() {
        // The integer overload excludes the upper bound, so the index is valid only when
        // allRotTargets is non-empty. The same index also selects the text mount, so both lists
        // must be in matching order.
        int _currTar = Random.Range(0, allRotTargets.Count);
        currRotTarget = allRotTargets[_currTar];

        int _count = 0;
        foreach (GameObject _mount in allTextMounts) {
            if (_count == _currTar) {
                _mount.SetActive(true);
                currMount = _mount;
            }
            else {
                _mount.SetActive(false);
            }
            _count++;
        }
    }

    #endregion

    #region Cards GUI

    [Header("Card Mana Container")]

    public bool isCards;
    public ParticleSystem attackedParticles;
    public ParticleSystem healParticles;
    public Vector3 cardsPosOffset;

    /// <summary>
    /// CardHit and CardHeal redraw the digits with the current count and pulse the orb; only cards
    /// containers also play particles.
    /// </summary>
    public void CardHit() {
        if (isCards) {
            attackedParticles.Play();
        }

        // Each axis gets an offset of at most ±0.05 (±0.1 halved), which Update then decays back
        // to zero.
        cardsPosOffset = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)) / 2;

        UpdateCounter(0);

        WhitePulse();
    }

    public void CardHeal() {
        if (isCards) {
            healParticles.Play();
        }
        UpdateCounter(0);
        WhitePulse();
    }

    public void Reveal() {
        // Started by name, so the coroutine's name must match this string exactly.
        StartCoroutine("DelayedReveal");
    }

    IEnumerator DelayedReveal() {
        baseScaler = 0;
        targetScale = 1;
        yield return new WaitForSeconds(0.1f);
        baseScaler = 0.5f;
    }

    public void Hide() {
        StartCoroutine("DelayedHide");
    }

    IEnumerator DelayedHide() {
        baseScaler = 0;
        targetScale = 1;
        yield return new WaitForSeconds(2f);
        baseScaler = 1;
    }
    #endregion

    #region Add and Substrat from count 

    /// <summary>
    /// The count is changed before UpdateCounter runs, so the display shows the new value, clamped
    /// to 0–999.
    /// </summary>
    public void Collect(int gainAmount) {
        myCount += gainAmount;
        GetTarget();
        StartCoroutine(DelayedCollect(gainAmount));
        UpdateCounter(gainAmount);
    }

    /// <summary>
    /// Timeline: orb glow from 0 to 0.3 s, enlarged mesh and halo until 1.0 s, then rest values,
    /// with a second reset of the scale at 3.0 s.
    /// </summary>
    IEnumerator DelayedCollect(int gainAmount) {
        targetScale = 0.5f;
        backingScale = 0.1f;
        orbAdder = 1.3f;
        // Amounts above 1 use the plural lookup key; 1, 0 or negative amounts use the singular
        // one.
        if (gainAmount > 1) {
            myGameManager.myMenuManager.UpdateCollectableText(gainAmount.ToString() + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "SOULS gained"), true);
        }
        else {
            myGameManager.myMenuManager.UpdateCollectableText(gainAmount.ToString() + " " + myGameManager.mySaveManager.ReturnLookup("sentence", "SOUL gained"), true);
        }
        yield return new WaitForSeconds(0.3f);
        orbAdder = -1.1f;
        yield return new WaitForSeconds(0.7f);
        targetScale = 0.4f;
        backingScale = 0;
        yield return new WaitForSeconds(2f);
        targetScale = 0.4f;
    }

    /// <summary>
    /// Nothing here stops the count going below 0 except the clamp inside UpdateCounter, which
    /// writes 0 back into myCount.
    /// </summary>
    public void SubtractCount(int _subtract) {
        myCount -= _subtract;
        StartCoroutine(DelayedSubtractCount(_subtract));
    }

    IEnumerator DelayedSubtractCount(int gainAmount) {
        UpdateCounter(gainAmount);

        targetScale = 0.5f;
        backingScale = 0.1f;
        orbAdder = 1.3f;
        yield return new WaitForSeconds(0.1f);
        orbAdder = -1.1f;
        targetScale = 0.4f;
        backingScale = 0;
    }
    #endregion

    #region PlayerPulse

    public void Pulse() {
        // Coroutines cannot start on an inactive object, and neverPulse turns off both the
        // animation and the sound.
        if (gameObject.activeInHierarchy && !neverPulse) {
            StartCoroutine(DelayedPulse());
            PlayAudioPulse();
        }
    }

    public void PlayAudioPulse() {
        if (isMainContainer) {
            myGameManager.myAudioManager.PlayPoolOrGeneric("soulstoneMinorCollect01");
        }
    }

    /// <summary>
    /// Same 0.1 s swell as WhitePulse, but it also grows the halo to 0.6; only the main container
    /// lerps its halo.
    /// </summary>
    IEnumerator DelayedPulse() {
        targetScale = 0.5f;
        backingScale = 0.6f;
        orbAdder = 1.3f;
        yield return new WaitForSeconds(0.1f);
        orbAdder = -1.1f;
        targetScale = 0.4f;
        backingScale = 0;
    }

    public void WhitePulse() {
        if (gameObject.activeInHierarchy && !neverPulse) {
            StartCoroutine(DelayedWhitePulse());
            PlayAudioPulse();
        }
    }

    IEnumerator DelayedWhitePulse() {
        targetScale = 0.5f;
        orbAdder = 1.4f;
        yield return new WaitForSeconds(0.1f);
        orbAdder = -1.1f;
        targetScale = 0.4f;
    }
    #endregion

    /// <summary>
    /// One entry per digit slot: allNumbers is indexed by digit value, and the container is shifted
    /// sideways to lay the slots out.
    /// </summary>
    [Serializable]
    public class numberCounter {

        public bool isVisible;
        public List<GameObject> allNumbers = new List<GameObject>();
        public GameObject myNumberContainer;
    }

    // Update is called once per frame
    void Update() {

        if (isMainContainer) {
            // Hovers at heightOffset/10 above the start position, for example 0.5 units for an
            // offset of 5.
            transform.position = Vector3.Lerp(transform.position, (basePos + new Vector3(0, heightOffset / 10, 0)), Time.deltaTime * 8);
            myHalo.transform.localScale = Vector3.Lerp(myHalo.transform.localScale, Vector3.one * backingScale, Time.deltaTime * 3);
        }

        // Eases the card hit offset toward zero at rate 5 per second.
        cardsPosOffset = Vector3.Lerp(cardsPosOffset, Vector3.zero, Time.deltaTime * 5);

        // Out-of-souls makes the main container's mesh 1.5 times larger; other containers always
        // use 1.
        if (isMainContainer) {
            if (isOutOfSouls) {
                outOfSoulsScale = 1.5f;
            } else {
                outOfSoulsScale = 1f;
            }
        }
        else {
            outOfSoulsScale = 1f;
        }


        orbAdderLerp = Mathf.Lerp(orbAdderLerp, orbAdder, Time.deltaTime * 12);
        // Reading Renderer.material gives this renderer its own material instance, so the value
        // affects only this orb.
        orbRenderer.material.SetFloat("_adder", orbAdderLerp);
        // At rest with baseScaler 0.5 and out of souls, the mesh eases toward 0.4 × 0.5 × 1.5 =
        // 0.3.
        meshContainer.transform.localScale = Vector3.Lerp(meshContainer.transform.localScale, Vector3.one * targetScale * baseScaler * outOfSoulsScale, Time.deltaTime * 12);


        // The halo spins about z at 5 degrees per second, with x and y held at 0 and 180.
        myHaloRot = new Vector3(0, 180, myHaloRot.z - 5 * Time.deltaTime);
        myHalo.transform.localRotation = Quaternion.Euler(myHaloRot);

        // Eases the random tilt in slowly, so each once-per-second change becomes a gentle sway.
        baseRotLerp = Vector3.Lerp(baseRotLerp, baseRot, Time.deltaTime);

        meshContainer.transform.rotation = Quaternion.Lerp(meshContainer.transform.rotation, Quaternion.Euler(currRotTarget + baseRotLerp), Time.deltaTime * 12);


        // Keeps the word mount aligned with whichever text mount GetTarget last turned on.
        if (currMount) {
            myWordMount.transform.position = currMount.transform.position;
            myWordMount.transform.rotation = currMount.transform.rotation;
        }
    }

    public void UpdateCounter(int counterGain = 0) {

        // Clamping writes back into myCount, so counts outside 0–999 are lost rather than only
        // hidden.
        if (myCount > 999) {

            myCount = 999;
        }

        if (myCount < 0) {
            myCount = 0;
        }

        // The digit characters are read from this string by index, where index 0 is the leftmost
        // digit.
        string _countString = myCount.ToString();


        int _hunds = 0;
        int _tens = 0;
        int _ones = 0;

        float _horizOnes = 0;
        float _horizTens = 0;
        float _horizHunds = 0;

        if (_countString.Length == 1) {
            _ones = myGameManager.IntTryParse(_countString[0].ToString(), "updatecounter01");
        }

        // For 57, _ones gets 5 and _tens gets 7; slot 0 sits at -0.2 and slot 1 at +0.2, so the
        // number reads "57" left to right.
        if (_countString.Length == 2) {
            _tens = myGameManager.IntTryParse(_countString[1].ToString(), "updatecounter02");
            _ones = myGameManager.IntTryParse(_countString[0].ToString(), "updatecounter03");

            _horizOnes = -0.2f;
            _horizTens = 0.2f;
        }

        // For 123, _ones = 1 at -0.4, _tens = 2 at 0 and _hunds = 3 at +0.4, so the slots read
        // "123".
        if (_countString.Length == 3) {
            _hunds = myGameManager.IntTryParse(_countString[2].ToString(), "updatecounter04");
            _tens = myGameManager.IntTryParse(_countString[1].ToString(), "updatecounter05");
            _ones = myGameManager.IntTryParse(_countString[0].ToString(), "updatecounter06");

            _horizOnes = -0.4f;
            _horizHunds = 0.4f;
        }



        // The negative icon always sits 0.4 to the left of slot 0, for example at -0.6 for two
        // digits.
        if (negativeIcon) {
            negativeIcon.transform.localPosition = new Vector3(_horizOnes - 0.4f, 0, 0);
        }

        allNumbs[0].myNumberContainer.transform.localPosition = new Vector3(_horizOnes, 0, 0);
        allNumbs[1].myNumberContainer.transform.localPosition = new Vector3(_horizTens, 0, 0);
        allNumbs[2].myNumberContainer.transform.localPosition = new Vector3(_horizHunds, 0, 0);

        // The three ranges below do not overlap, so exactly one branch runs; slots that are not
        // used have all their digits hidden.
        if (myCount < 10) {




            // The object whose index equals the digit is shown and all others are hidden; if the
            // list has fewer entries than that digit, nothing is shown.
            for (int i = 0; i < allNumbs[0].allNumbers.Count; i++) {
                if (_ones != i) {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(true);
                }
            }

            foreach (GameObject _num in allNumbs[1].allNumbers) {
                _num.SetActive(false);
            }

            foreach (GameObject _num in allNumbs[2].allNumbers) {
                _num.SetActive(false);
            }

        }

        if (myCount < 100 && myCount >= 10) {

            for (int i = 0; i < allNumbs[0].allNumbers.Count; i++) {
                if (_ones != i) {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < allNumbs[1].allNumbers.Count; i++) {
                if (_tens != i) {
                    allNumbs[1].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[1].allNumbers[i].gameObject.SetActive(true);
                }
            }

            foreach (GameObject _num in allNumbs[2].allNumbers) {
                _num.SetActive(false);
            }

        }

        if (myCount >= 100) {

            for (int i = 0; i < allNumbs[0].allNumbers.Count; i++) {
                if (_ones != i) {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[0].allNumbers[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < allNumbs[1].allNumbers.Count; i++) {
                if (_tens != i) {
                    allNumbs[1].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[1].allNumbers[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < allNumbs[2].allNumbers.Count; i++) {
                if (_hunds != i) {
                    allNumbs[2].allNumbers[i].gameObject.SetActive(false);
                }
                else {
                    allNumbs[2].allNumbers[i].gameObject.SetActive(true);
                }
            }

        }
    }

}
