/*
 * Plain Inspector data for one item: name, audio pool name, hold offset and rotation, text object
 * lists, animator, two flags and a rating, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Pool;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    public string itemName;
    public string showAudioPool;

    public Vector3 cmHoldOffset;
    public Vector3 cmHoldRot;
    public List<TextMeshPro> allTextObjects = new List<TextMeshPro>();
    public List<TextMeshPro> allStaticTextObjects = new List<TextMeshPro>();

    public Animator myAnimator;
    public bool doesRotate;
    public bool isCompanion;

    public float happynessRating;
}
