/*
 * Holds references to two particle systems and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Veil : MonoBehaviour
{
    public ParticleSystem fader01;
    public ParticleSystem fader02;
}
