// Stand-in for UnityEngine.XR, XR.Management and Windows.Speech: no headset here; the start's <say> is the speech engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public struct InputDevice { }
}

namespace UnityEngine.XR.Management
{
    public class XRGeneralSettings
    {
        public static XRGeneralSettings Instance = new XRGeneralSettings();
        public XRManagerSettings Manager = new XRManagerSettings();
    }

    // No loader ever starts: activeLoader stays null.
    public class XRManagerSettings
    {
        public Object activeLoader;

        public IEnumerator InitializeLoader()
        {
            yield break;
        }

        public void DeinitializeLoader() { }
        public void StartSubsystems() { }
        public void StopSubsystems() { }
    }
}

namespace UnityEngine.Windows.Speech
{
    public enum ConfidenceLevel { High, Medium, Low, Rejected }
    public enum DictationCompletionCause { Complete, AudioQualityFailure, Canceled, TimeoutExceeded, PauseLimitExceeded, NetworkFailure, MicrophoneUnavailable, UnknownError }
    public enum SpeechSystemStatus { Stopped, Running, Failed }

    public class KeywordRecognizer { }

    public static class PhraseRecognitionSystem
    {
        public static bool isSupported = true;
    }

    // Hears what the start says (Hear): each running recognizer gets it as a result.
    public class DictationRecognizer : IDisposable
    {
        static readonly List<DictationRecognizer> allRunning = new List<DictationRecognizer>();

        public SpeechSystemStatus Status;
        public float AutoSilenceTimeoutSeconds;
        public float InitialSilenceTimeoutSeconds;
        /// <summary>
        /// Only DictationResult is ever raised, and only by Hear; the hypothesis, completion and
        /// error events never fire and the silence timeouts do nothing, unlike Unity's recognizer.
        /// </summary>
        public event Action<string> DictationHypothesis;
        public event Action<string, ConfidenceLevel> DictationResult;
        public event Action<DictationCompletionCause> DictationComplete;
        public event Action<string, int> DictationError;

        // Host: a phrase heard with high confidence.
        public static void Hear(string _text)
        {
            foreach (DictationRecognizer d in allRunning.ToArray())
            {
                try
                {
                    d.DictationResult?.Invoke(_text, ConfidenceLevel.High);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void Start()
        {
            Status = SpeechSystemStatus.Running;
            allRunning.Add(this);
        }

        public void Stop()
        {
            Status = SpeechSystemStatus.Stopped;
            allRunning.Remove(this);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
