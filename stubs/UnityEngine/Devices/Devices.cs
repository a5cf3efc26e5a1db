// Stand-in for UnityEngine.XR, XR.Management and Windows.Speech: no headset or speech engine here; the start drives them from its input.
using System;

namespace UnityEngine.XR { public struct InputDevice { } }
namespace UnityEngine.XR.Management { public class Dummy_XRManagement { } }

namespace UnityEngine.Windows.Speech
{
    public class KeywordRecognizer { }
    public class DictationRecognizer { }
    public enum ConfidenceLevel { High, Medium, Low, Rejected }
    public enum DictationCompletionCause { Complete, AudioQualityFailure, Canceled, TimeoutExceeded, PauseLimitExceeded, NetworkFailure, MicrophoneUnavailable, UnknownError }
}
