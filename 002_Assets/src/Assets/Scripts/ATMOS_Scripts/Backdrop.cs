/*
 * Holds per-area settings for fog, skybox, biome, water objects, reverb and directional lighting
 * as public fields; it has no methods, so other components must read these values and apply them.
 */
using UnityEngine;
using UnityEngine.Rendering;
public class Backdrop : MonoBehaviour
{
    public float fogIntensity;
    public Color fogColor;
    public float fogDistStart;
    public float fogDistEnd;

    public Material mySkyBoxMat;
    public string biomeName;

    //player water stuff
    public GameObject myRoofObject;
    public GameObject myFloorObject;
    public WorldWater myWorldWater;
    public string localMaterialGroup;

    [Header("World Reverb Effect")]
    public float dryLevel;
    public float roomLevel;
    public float decayTime;
    public float reverb;
    public float reverbDelay;
    public bool isMirror;

    [Header("Lighting")]
    public Vector3 lightAngle;
    public float shadowStrength;

}
