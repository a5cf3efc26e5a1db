/*
 * On start, it builds a fresh level grid. It creates a LevelFile object under mapContainer, then
 * instantiates xTotal by yTotal copies of the node prefab. Each node gets its grid coordinates and
 * a name, joins the file's node list, and is placed spacer units apart. Reload later points
 * currentLevelFile at the LevelFile on mapContainer's first child.
 */
using UnityEngine;

public class LevelEditor : MonoBehaviour
{
    public GameObject levelNodePrefab;
    public int xTotal;
    public int yTotal;
    public float spacer;
    public GameObject mapContainer;
    public LevelNode activeNode;
    public LevelFile currentLevelFile;
    void Start()
    {

        GameObject levelFile = new GameObject();
        currentLevelFile = levelFile.AddComponent<LevelFile>();
        levelFile.transform.parent = mapContainer.transform;
        levelFile.transform.position = mapContainer.transform.position;
        levelFile.name = "MyLevelFile";
        currentLevelFile.myXTotal = xTotal;
        currentLevelFile.myYTotal = yTotal;
        for (int y = 0; y < yTotal; y++)
        {
            for (int x = 0; x < xTotal; x++)
            {
                GameObject targNode = Instantiate(levelNodePrefab).gameObject;
                LevelNode targLevelNode = targNode.GetComponent<LevelNode>();
                targLevelNode.xPos = x;
                targLevelNode.yPos = y;
                targNode.name = "node" + x + "-" + y;
                // Nodes are added row by row, so node (x, y) sits at index y * xTotal + x; with
                // xTotal 4, node (1, 2) is index 9.
                currentLevelFile.allLevelNodes.Add(targLevelNode);
                targNode.transform.parent = levelFile.transform;
                targNode.transform.position = mapContainer.transform.position + new Vector3(x * spacer, y * spacer, 0);

            }
        }

      

    }

    public void Reload()
    {
        activeNode = null;
        currentLevelFile = null;
        // Requires mapContainer to have a child at index 0 carrying a LevelFile.
        currentLevelFile = mapContainer.transform.GetChild(0).GetComponent<LevelFile>();

    }
}
