// Stand-in for HighlightingSystem: outlines are not drawn; settings are stored.
using System.Collections.Generic;
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool constant;
        public Color constantColor;
        public List<Transform> filterList = new List<Transform>();
    }

    public class HighlightingRenderer : MonoBehaviour { }
}
