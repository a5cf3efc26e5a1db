// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings store what is set.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : Object { public bool active = true; }
    public class Bloom : PostProcessEffectSettings { }
    public class AmbientOcclusion : PostProcessEffectSettings { }
    public class DepthOfField : PostProcessEffectSettings { }
    public class MotionBlur : PostProcessEffectSettings { }
    public class ColorGrading : PostProcessEffectSettings { }
    public class ChromaticAberration : PostProcessEffectSettings { }
    public class Vignette : PostProcessEffectSettings { }

    public class PostProcessProfile : Object { public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>(); }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
        public float weight = 1f;
    }

    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }
        public Antialiasing antialiasingMode;
    }

    public sealed class PostProcessManager
    {
        public static readonly PostProcessManager instance = new PostProcessManager();
        /// <summary>
        /// _layer is ignored, so every volume is returned whatever its layer, while Post Processing
        /// v2 keeps only volumes in the layer's volume mask.
        /// </summary>
        public void GetActiveVolumes(PostProcessLayer _layer, List<PostProcessVolume> _results, bool skipDisabled = true, bool skipZeroWeight = true)
        {
            _results.Clear();
            foreach (PostProcessVolume v in Object.FindObjectsOfType<PostProcessVolume>())
            {
                if ((!skipDisabled || v.isActiveAndEnabled) && (!skipZeroWeight || v.weight > 0f))
                {
                    _results.Add(v);
                }
            }
        }
    }
}
