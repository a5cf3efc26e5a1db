/*
 * Serializable layout data for the large map: its name, its scale and named map positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaxiMap : MonoBehaviour {

    [Serializable]
    public class MaxiMapController {
        public string mapName;
        public Vector2 position;
    }

    public string mapName;
    public Vector2 mapScale;
    public List<MaxiMapController> allMapControllers = new List<MaxiMapController>();
}
