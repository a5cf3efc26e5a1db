/*
 * Animates a card's scale, position and shader look each frame from flags that other code sets.
 * isInHand and isOnTable gate the scale easing toward targetScale. In the hand, the card rises
 * along local z when highlighted and slides away while isLerpingOut. On the table, a random
 * texture offset is eased into the material's "_Offset" and "_BackAdder" values. PulseTag and
 * PulseDamage run short coroutines that set a scale target for a time. Update then eases the tag
 * and attack containers toward that target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CollectableCard : MonoBehaviour
{
    public bool isInHand;
    public bool isOnTable;

    public Vector3 targetScale;
    public Vector3 baseRot;

    public Vector3 basePos;

    public int costBonus;
    public TextMeshPro costText;
    public TextMeshPro cardText;
    public string myCardString;
    public bool isLerpingOut;

    public bool isPlaceable;
    public bool hasPlacedForward;
    public float placedForwardOffset;

    public string monsterName;
    public GameObject monsterNameNode;

    public bool isHighlighted;

    public List<CollectableCard> myLinkedTableCards = new List<CollectableCard>();
    public float cardUpscaler = 1f;

    public TextMeshPro attackText;
    public TextMeshPro endEffectText;
    public TextMeshPro specialEffectText;
    public GameObject endEffectNode;
    public GameObject specialEffectNode;
    public GameObject attackContainer;
    public GameObject specialContainer;
    public GameObject endContainer;

    public int baseAttack;

    public bool isDeactivated;

    public Renderer myCardRend;
    public Vector4 cardOffset;
    public Vector4 cardOffsetLerp;
    public float cardIconLerpSpeed;

    public bool isMonsterActivating;

    public float addRaiser;
    public float backCardAdder;

    public List<TextMeshPro> allTMPMonsterLetters = new List<TextMeshPro>();

    public bool hasCompleted;
    public List<bool> allMonsterNameActivations = new List<bool>();

    public string activationString;
    public string endActivationString;

    public bool isWildCard;

    public float attackOffset;

    public bool isEnemyCardVisible;

    public bool hasProcessedCompletion;

    public GameObject standardBacking;
    public GameObject wildCardBacking;
    public bool isRaised;

    private void Start()
    {
        // Picks the starting texture offset within ±0.15 on x and -0.24 ± 0.15 on y, and seeds the
        // eased copy so the first frame doesn't jump.
        cardOffset = new Vector4(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f) + -0.24f, 0, 0);
        cardOffsetLerp = cardOffset;
    }

    public Renderer tagRend;
    public GameObject tagObj;
    public string tagName;
    public string tagDamageHealName;

    public float tagContainerScale;

    public bool isTagScaling;

    public void PulseTag()
    {
        StartCoroutine(PulseTagDelayed());
        print("pulsing tag");
    }

    /// <summary>
    /// Keeps the tag at the doubled scale target for 1.5 s; Update does the actual easing.
    /// </summary>
    IEnumerator PulseTagDelayed()
    {
        isTagScaling = true;
        yield return new WaitForSeconds(1.5f);
        isTagScaling = false;



    }


    /// <summary>
    /// Hides the special-effect container and resets the attack pulse scale.
    /// </summary>
    public void Process()
    {
        specialContainer.gameObject.SetActive(false);

        attackScale = 1f;
    }

    float attackScale = 1f;

    public void PulseDamage()
    {
        // Starts the coroutine by name, which lets StopCoroutine("PulseDamageDelayed") end it by
        // name.
        StartCoroutine("PulseDamageDelayed");
    }

    /// <summary>
    /// Sets the attack container's scale target to 3 for 0.3 s, then back to 1.
    /// </summary>
    IEnumerator PulseDamageDelayed()
    {
        attackScale = 3f;
        yield return new WaitForSeconds(0.3f);
        attackScale = 1f;
    }

    void Update()
    {
        if (attackContainer)
        {
            // At 60 fps, deltaTime * 12 moves about 20% of the remaining gap per frame, so the
            // pulse settles in a fraction of a second.
            attackContainer.transform.localScale = Vector3.Lerp(attackContainer.transform.localScale, Vector3.one * attackScale, Time.deltaTime * 12f);
        }

        if (tagObj)
        {
            if (isTagScaling == true)
            {
                tagContainerScale = 2;
            }
            else
            {
                tagContainerScale = 1f;
            }

            tagObj.transform.localScale = Vector3.Lerp(tagObj.transform.localScale, Vector3.one * tagContainerScale, Time.deltaTime * 16f);
        }

        if (isInHand == true || isOnTable == true)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * 16f);
        }

        // Position easing runs only for hand cards that are not raised, which leaves raised cards
        // free for other code to move.
        if (isInHand == true && isRaised == false)
        {
            if (isLerpingOut == false)
            {
                if (isHighlighted == true)
                {
                    // A highlighted card lifts to z = 0.15 + addRaiser; an unhighlighted one rests
                    // at addRaiser.
                    transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, transform.localPosition.y,0.15f + addRaiser), Time.deltaTime * 11f);
                }
                else
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, transform.localPosition.y, 0f + addRaiser), Time.deltaTime * 11f);

                }
            }
            else
            {
                // A card leaving the hand is pushed toward z = -5.
                transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, transform.localPosition.y, -5f), Time.deltaTime * 11f);
            }

        }

        // Table visuals need a renderer; without myCardRend the whole block, the letter scaling
        // included, is skipped.
        if (isOnTable == true && myCardRend)
        {
            if (isMonsterActivating == false)
            {
                cardIconLerpSpeed = 0.1f;
                backCardAdder = Mathf.Lerp(backCardAdder, 0f, Time.deltaTime * 5f);
                // A new random target is drawn every frame, within ±0.25 while idle. The slow 0.1
                // lerp speed turns the jitter into a gentle drift.
                cardOffset = new Vector4(Random.Range(-0.25f, 0.25f), Random.Range(-0.25f, 0.25f) + -0.24f, 0, 0);

            }
            else
            {
                // While the monster activates, the lerp speed of 5 follows the tighter ±0.15
                // jitter closely, and _BackAdder eases toward 0.5 instead of 0.
                cardIconLerpSpeed = 5f;
                backCardAdder = Mathf.Lerp(backCardAdder, 0.5f, Time.deltaTime * 5f);
                cardOffset = new Vector4(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f) + -0.24f, 0, 0);
            }

            foreach (TextMeshPro t in allTMPMonsterLetters)
            {
                // Monster name letters that other code has scaled up shrink back to unit scale.
                t.transform.localScale = Vector3.Lerp(t.transform.localScale, Vector3.one, Time.deltaTime * 7f);
            }
            

            cardOffsetLerp = Vector4.Lerp(cardOffsetLerp, cardOffset, Time.deltaTime * cardIconLerpSpeed);
            // Accessing .material gives this renderer its own material instance, so each card's
            // offset stays separate.
            myCardRend.material.SetVector("_Offset", cardOffsetLerp);
            myCardRend.material.SetFloat("_BackAdder", backCardAdder);
        }
    }
}
