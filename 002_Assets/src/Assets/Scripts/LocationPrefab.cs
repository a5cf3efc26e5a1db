using UnityEngine;

/**
 * The Locatiton Prefab is an object that must be placed in the world map for each location defined in the BaseMap
 * */
public class LocationPrefab : MonoBehaviour
{
    
}
