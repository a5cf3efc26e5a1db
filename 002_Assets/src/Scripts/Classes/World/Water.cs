/*
 * Marks an object as water within a map piece and holds its flow direction and speed, with no
 * behaviour.
 */
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;


public class Water : MonoBehaviour
{
    public MapPiece myMapPiece;
    public Vector3 waterFlowDirection;
    public float waterFlowSpeed;
}
