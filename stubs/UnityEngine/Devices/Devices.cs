// Stand-in for UnityEngine.XR, XR.Management and Windows.Speech: no headset or speech engine here.
using System;
using System.Collections;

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
        public static bool isSupported;
    }

    // Hears nothing: its events are never raised.
    public class DictationRecognizer : IDisposable
    {
        public SpeechSystemStatus Status;
        public float AutoSilenceTimeoutSeconds;
        public float InitialSilenceTimeoutSeconds;
        public event Action<string> DictationHypothesis;
        public event Action<string, ConfidenceLevel> DictationResult;
        public event Action<DictationCompletionCause> DictationComplete;
        public event Action<string, int> DictationError;

        public void Start()
        {
            Status = SpeechSystemStatus.Running;
        }

        public void Stop()
        {
            Status = SpeechSystemStatus.Stopped;
        }

        public void Dispose()
        {
            Status = SpeechSystemStatus.Stopped;
        }
    }
}
