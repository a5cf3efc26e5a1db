/*
 * Holds only a reference to an enemy health bar Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHP : MonoBehaviour
{
    public Image healthBar;
}
