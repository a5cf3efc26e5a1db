// Stand-in for whisper.unity's WhisperManager: no model here, so it transcribes nothing.
using UnityEngine;

namespace Whisper
{
    public class WhisperManager : MonoBehaviour { }
}
