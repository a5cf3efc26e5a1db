// Stand-in for UnityEngine's audio module and UnityEngine.Audio: sources play silently; isPlaying and time run to the clip's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float panStereo;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public Dictionary<AudioSourceCurveType, AnimationCurve> allCustomCurves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        public bool isStarted;
        public bool isPaused;
        public float myPosition;
        public float myStartTime;
        public float myOneShotEnd;

        // Audio runs on real time, as Unity's mixer does, not on the scaled game clock.
        float Length { get { return clip ? clip.length : 0f; } }
        float Elapsed { get { return myPosition + (isPaused ? 0f : Time.unscaledTime - myStartTime); } }

        bool CheckEnd()
        {
            if (isStarted && !loop && Elapsed >= Length)
            {
                isStarted = false;
                isPaused = false;
                myPosition = 0f;
            }
            return isStarted;
        }

        public bool isPlaying { get { return (CheckEnd() && !isPaused) || Time.unscaledTime < myOneShotEnd; } }
        public float time
        {
            get { return !CheckEnd() ? myPosition : Length > 0f ? Elapsed % Length : 0f; }
            set { myPosition = value; myStartTime = Time.unscaledTime; }
        }

        public void Play()
        {
            if (!clip) return;
            if (CheckEnd()) myPosition = 0f;
            isStarted = true;
            isPaused = false;
            myStartTime = Time.unscaledTime;
        }
        public void Stop() { isStarted = false; isPaused = false; myPosition = 0f; myOneShotEnd = 0f; }
        public void Pause() { if (CheckEnd() && !isPaused) { myPosition = Elapsed; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPaused = false; myStartTime = Time.unscaledTime; } }
        public void PlayOneShot(AudioClip _clip, float _volumeScale = 1f)
        {
            if (!_clip) return;
            myOneShotEnd = Math.Max(myOneShotEnd, Time.unscaledTime + _clip.length);
        }
        public void SetCustomCurve(AudioSourceCurveType _type, AnimationCurve _curve) { allCustomCurves[_type] = _curve; }
        /// <summary>
        /// Always fills the buffer with silence, whatever is playing.
        /// </summary>
        public void GetOutputData(float[] _samples, int _channel) { Array.Clear(_samples, 0, _samples.Length); }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
        public AnimationCurve customCutoffCurve;
    }

    // This machine has no microphone: one stand-in device records silence. The clip Start returns holds what was recorded when End is
    // called: the time since Start (real time, as audio runs), at most _lengthSec.
    public static class Microphone
    {
        public static string[] devices = { "Microphone" };
        static AudioClip myClip;
        static float myStartTime;
        static int myLengthSec;

        public static bool IsRecording(string _deviceName) { return myClip != null; }
        /// <summary>
        /// Until End, the returned clip's length is 0, while Unity's clip is _lengthSec long from
        /// the start; _loop and _frequency are ignored, so recording never wraps round.
        /// </summary>
        public static AudioClip Start(string _deviceName, bool _loop, int _lengthSec, int _frequency)
        {
            myClip = new AudioClip { name = "Microphone" };
            myStartTime = Time.unscaledTime;
            myLengthSec = _lengthSec;
            return myClip;
        }
        public static void End(string _deviceName)
        {
            if (myClip != null) myClip.length = Math.Min(Time.unscaledTime - myStartTime, myLengthSec);
            myClip = null;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public Dictionary<string, float> allFloats = new Dictionary<string, float>();
        /// <summary>
        /// Every name is accepted and true is returned, while Unity returns false for a parameter
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string _name, float _value) { allFloats[_name] = _value; return true; }
    }
    public class AudioMixerGroup : Object { }
}
