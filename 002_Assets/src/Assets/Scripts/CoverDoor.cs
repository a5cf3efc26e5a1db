/*
 * Declares only inspector-set data for a door: references to its object, animator, particles and
 * renderers, plus clip names, motion values and flags, with no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoverDoor : MonoBehaviour
{
    [Header("GameObjects")]
    public GameObject doorObject;
    public Animator doorAnimator;
    public List<ParticleSystem> allParticles = new List<ParticleSystem>();
    public List<Renderer> allCoverDoorRends = new List<Renderer>();
    [Header("Strings")]
    public string allOpenClips;
    public string allCloseClips;
    [Header("Values")]
    public Vector3 rotOffset;
    public Vector3 rotOffsetAdder;
    public float moveSpeed = 4f;
    public bool isGoingUp;
    public bool isGoingDown;
    public Color faderColor;
    public float worldAudioTransitionSpeed;
    public bool isPortal;
}
