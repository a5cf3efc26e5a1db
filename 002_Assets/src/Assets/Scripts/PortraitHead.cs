// A party member's portrait head: its animator, the mount for portrait effects, and extras revealed by save flags.
using System.Collections.Generic;
using UnityEngine;

public class PortraitHead : MonoBehaviour
{
    public Animator myAnimator;
    public GameObject particleMount;
    public List<PortraitExtra> allPortraitExtras = new List<PortraitExtra>();

    /// <summary>
    /// Pairs an extra object with the save flags listed for revealing it at start.
    /// </summary>
    [System.Serializable]
    public class PortraitExtra
    {
        public GameObject myExtra;
        public List<string> startRevealFlags = new List<string>();
    }
}
