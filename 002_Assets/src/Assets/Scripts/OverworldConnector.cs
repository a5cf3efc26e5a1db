/*
 * Holds the two end objects, mesh and start and target nodes of a map connector.
 */
using UnityEngine;

public class OverworldConnector : MonoBehaviour
{
    public GameObject leftNode;
    public GameObject rightNode;
    public GameObject myMesh;
    public OverworldNode myTargNode;
    public OverworldNode myStartNode;

}
