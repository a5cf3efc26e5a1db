/*
 * A node on the large map whose label shows its map file name, or "?" when that name is empty.
 */
using TMPro;
using UnityEngine;

public class MaxiMapNode : MonoBehaviour {

    public TextMeshPro myText;
    public GameObject myMeshObj;
    public MaxiMap myMaxiMap;

    public int xPos;
    public int yPos;

    public string mapName;
    public string mapFileName;
    public string flagCheckVisible;

    public void UpdateVisuals() {

        if (mapFileName == "") {
            myText.text = "?";
        }
        else {
            myText.text = mapFileName;
        }
    }
}
