/*
 * A floating name label that tilts and scales smoothly. It grows and tilts more when targeted, is
 * knocked loose by a physics hit when damaged, and resets to its starting pose before it
 * reappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NameDefinition : MonoBehaviour
{
    public CharacterHUD myCharacter;
    public TextMeshPro myText;
    public bool isActive;
    public Renderer targetBacking;
    public UnityEngine.UI.Image armorBacking;
    public UnityEngine.UI.Image iceBacking;
    public UnityEngine.UI.Image fireBacking;
    public string storedText;

    public List<Sprite> allElementSprites = new List<Sprite>();

    public bool isEnemy;
    public bool hasRevealed;

    public float targScale;

    public float baseScaler = 1f;
    public ImageAnimation myHitEffect;

    float extraScale = 1f;

    public string myElement;

    Quaternion subtleRot;
    public float maxRot;
    float addScaler;
    float addRot;

    public Rigidbody myRigid;
    public Vector3 startPos;
    public Vector3 startRot;

    public Vector3 forceDir;
    
    void Start()
    {
        addScaler = 0;
        // Picks a new tilt once a second, starting after one second. Update eases toward that tilt
        // so the label wobbles gently.
        InvokeRepeating("SlowLoop",1,1);
        
        startPos = transform.position;
        startRot = transform.eulerAngles;
    }

    void SlowLoop()
    {
        // The tilt range is ±maxRot × (1 + addRot). While targeted, addRot is 7, so the range is
        // eight times wider.
        subtleRot = Quaternion.Euler(new Vector3(0,0,Random.Range(-maxRot,maxRot))*(1+addRot));
    }

    public void Target(bool _isHighlighted)
    {
        if(!_isHighlighted)
        {
            targetBacking.gameObject.SetActive(false);
            addScaler = 0;
            addRot = 0;
        }
        
        else
        {
            targetBacking.gameObject.SetActive(true);
            // addScaler fades back toward 0 in Update, so the extra size shows only as a short
            // pop. addRot stays until the label is untargeted.
            addScaler = 0.3f;
            addRot = 7f;
        }
    }

    public void PulseDamage()
    {
        // StartCoroutine fails on an inactive object, so damage on a hidden label is ignored.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(PulseDelayed(0.1f));
        }
    }

    IEnumerator PulseDelayed(float _delay)
    {
        hasRevealed = false;
        extraScale = 1.5f;
        
        myRigid.isKinematic = false;
        // Switching to a dynamic body lets the label fly backward along forward, pushed by
        // forceDir, with a random strength of 5–10 and a random spin. Update then adds a downward
        // impulse every frame.
        myRigid.AddForce((-transform.forward+forceDir) * Random.Range(5f,10f), ForceMode.Impulse);
        myRigid.AddTorque(new Vector3(Random.Range(-55f,55f),Random.Range(-55f,55f),Random.Range(-55f,55f)), ForceMode.Impulse);
        yield return new WaitForSeconds(_delay);

        extraScale = 1f;
        yield return new WaitForSeconds(_delay);
        // hasRevealed was cleared above, so this hides the text.
        UpdateVisuals();
    }

    public void RegenDamage()
    {
        StartCoroutine(RegenDelayed(1f));
    }

    IEnumerator RegenDelayed(float _delay)
    {
        // Making the body kinematic again stops the fall and the extra gravity in Update. The pose
        // saved in Start is then restored.
        myRigid.isKinematic = true;
        transform.position = startPos;
        transform.rotation = Quaternion.Euler(startRot);

        hasRevealed = false;
        extraScale = 1.5f;

        yield return new WaitForSeconds(0.1f);

        hasRevealed = false;
        extraScale = 0.3f;
        UpdateVisuals();

        yield return new WaitForSeconds(_delay);

        extraScale = 1f;
        hasRevealed = true;
        UpdateVisuals();
    }

    void Update()
    {
        if(isActive)
        {
            // Example: with baseScaler 1, extraScale 1 and addScaler 0.3, the target scale is 0.87
            // × 1.3 = 1.131.
            targScale = (0.87f * baseScaler) * (extraScale + addScaler);

            if(!myRigid.isKinematic)
            {
                myRigid.AddForce(Vector3.down * 2f, ForceMode.Impulse);
            }
        }

        else
        {
            // Inactive labels shrink toward almost zero scale instead of zero, and their tilt is
            // reset.
            targScale = (0.0001f * baseScaler) * extraScale;
            subtleRot = Quaternion.Euler(Vector3.zero);
        }

        transform.rotation = Quaternion.Lerp(transform.rotation, subtleRot, Time.deltaTime);

        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * targScale, Time.deltaTime * 5f);
        addScaler = Mathf.Lerp(addScaler, 0, Time.deltaTime * 3f);
    }

    public void UpdateVisuals()
    {
        // storedText is checked rather than the shown text, and a label of "?" always stays
        // hidden.
        if(storedText != "?")
        {
            myText.gameObject.SetActive(hasRevealed);
        }
        
        else
        {
            myText.gameObject.SetActive(false);
        }
    }
}
