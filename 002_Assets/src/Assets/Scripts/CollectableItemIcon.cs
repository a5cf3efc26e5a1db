/*
 * Holds references and settings for a collectable item's display: card renderer and texts,
 * tickbox, highlighter, potion renderer and cork, fill amounts, attack icon and tag. It has no
 * behaviour of its own; other code reads and drives these fields.
 */
using UnityEngine;
using HighlightingSystem;
using TMPro;

public class CollectableItemIcon : MonoBehaviour
{
    public bool isCard;

    public Renderer cardRend;
    public TextMeshPro cardDesc;
    public TextMeshPro cardName;

    public GameObject tickboxIcon;
    public Renderer tickboxRend;
    public bool isTickboxActive;

    public float baseScale;
    public float currentBaseScale;

    public Highlighter myHighlighter;

    public Renderer potionRend;
    public GameObject myCork;

    public float potionFillAmount;

    public float potionLerpFillAmount;

    public GameObject attackIcon;
    public TextMeshPro attackText;
    public Vector3 startRot;

    public Renderer tagRend;
    public GameObject tagObject;
    public string myTag;
}
