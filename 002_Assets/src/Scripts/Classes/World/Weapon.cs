/*
 * Holds a weapon's inspector data: level, name, trail renderer and its scale (default 1), a shield
 * flag, its rigidbody, an impact pool name and attack particles. It defines no methods of its own.
 */
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Toggle = UnityEngine.UI.Toggle;
using Random = System.Random;
using Transform = UnityEngine.Transform;
using UnityEngine.SceneManagement;


public class Weapon : MonoBehaviour
{
    public int weaponLevel;
    public string weaponName;
    public TrailRenderer myTrail;
    public float trailScale = 1;
    public bool isShield;
    public Rigidbody myRigid;
    public string weaponImpactPool;
    public ParticleSystem myAttackParticles;
}
