/*
 * Floats a card-damage popup. ProcessEffect records the start point, randomises the drift and
 * starts a coroutine. The coroutine grows the popup for one second, shrinks it for 0.7 seconds,
 * then removes it from both damage lists and destroys it. Update eases the scale and applies the
 * drift, which decays.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CardDamagePopup : MonoBehaviour
{

    public GameManager myGameManager;
    public TextMeshPro myText;
    public GameObject myBacking;
    public float cardDamageScale;
    float mainScaler;
    Vector3 basePos;
    public Vector3 posOffset;

    public void ProcessEffect()
    {
        basePos = transform.position;
        posOffset = posOffset * Random.Range(0.4f, 1f);
        StartCoroutine(DelayedProcessEffect());
    }

    IEnumerator DelayedProcessEffect()
    {
        mainScaler = 0.07f;
        yield return new WaitForSeconds(1);
        mainScaler = 0;
        yield return new WaitForSeconds(0.7f);
        myGameManager.myMiniGameManager.allEnemyCardDamage.Remove(this);
        myGameManager.myMiniGameManager.allPlayerCardDamage.Remove(this);
        Destroy(gameObject);
    }

    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * mainScaler, Time.deltaTime * 12);
        transform.position += posOffset;
        // The drift loses 2% each frame, so the popup slows to a stop.
        posOffset *= 0.98f;
    }
}
