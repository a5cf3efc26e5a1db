/*
 * Stores a named set of music clip options. Each option has an optional list of flag names and two
 * switches controlling how flag checks apply to playback.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicProfile : MonoBehaviour
{
    public string musicProfileName;

    [System.Serializable]
    public class MusicProfileOptions
    {
        public string audioClipName;
        public AudioClip myClip;

        public bool doesUseFlagChecks;
        public bool doesFlagChecksBlockPlay;
        public List<string> checkflags = new List<string>();
    }

    public List<MusicProfileOptions> allMusicProfileOptions = new List<MusicProfileOptions>();
}
