/*
 * Declares an empty MonoBehaviour that adds no fields or behaviour of its own.
 */
using Rewired.ComponentControls.Effects;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;
using UnityEngine.Rendering;
using static UnityEngine.GraphicsBuffer;

public class Torch : MonoBehaviour
{

}
