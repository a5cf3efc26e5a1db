// Stand-in for Atmospheric Height Fog: not drawn; settings are stored.
using UnityEngine;

namespace AtmosphericHeightFog
{
    public class HeightFogGlobal : MonoBehaviour
    {
        public float fogIntensity;
        public Color fogColorStart;
        public Color fogColorEnd;
        public float fogDistanceStart;
        public float fogDistanceEnd;
        public Color directionalColor;
        public float skyboxFogFill;
    }
}
