// A group of renderers whose materials WorldManager swaps for the current backdrop's global or local materials.
using System.Collections.Generic;
using UnityEngine;

public class RenderObject : MonoBehaviour
{
    public List<RenderObjectTargets> allRenderObjectTargets = new List<RenderObjectTargets>();

    [System.Serializable]
    public class RenderObjectTargets
    {
        public string renderTargetName;
        public bool isGlobalMat;
        public List<Renderer> allRenderers = new List<Renderer>();
    }
}
