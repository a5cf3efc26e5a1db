// Stand-in for the Beautify image effect: not drawn; settings are stored.
using UnityEngine;

namespace BeautifyEffect
{
    public class Beautify : MonoBehaviour
    {
        public float blurIntensity;
        public bool outline;
        public Color outlineColor;
        public float outlineIntensityMultiplier;
        public float contrast;
        public float brightness;
        public float antialiasStrength;
    }
}
