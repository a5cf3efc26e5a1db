/*
 * Holds references and state for one shop entry: its icon objects, text fields, the item it shows,
 * and highlight, reveal and visibility flags, with no behaviour of its own.
 */
using UnityEngine;

using TMPro;
using static Inventory;

public class ShopItemContainer : MonoBehaviour
{
    public GameObject myDisplayIcon;
    public GameObject myIconMount;
    public GameObject myHighlightedBacking;
    public bool hasRevealed;

    public TextMeshPro myName;
    public TextMeshPro myDescription;
    public TextMeshPro myUseText;
    public GameObject myUseObj;
    /// <summary>
    /// CollectableItem is reachable unqualified through the static import of Inventory.
    /// </summary>
    public CollectableItem myCollectableItem;
    public string myDescText;
    public string myNameText;
    /// <summary>
    /// Kept separately from myNameText, so the untranslated name remains available.
    /// </summary>
    public string myTranslatedNameText;
    public int yPosition;

    public bool isHighlighted;
    public CollectableItemIcon myIcon;
    public TextMeshPro myQuantity;
    public BoxCollider myBoxCollider;

    public float addScaler;
    public GameObject messageAlertObj;

    public bool isVisible = false;
    public float visibleScale;

    public GameObject cardDamageIcon;
    public TextMeshPro cardDamageText;

    public string cardTag;
}
