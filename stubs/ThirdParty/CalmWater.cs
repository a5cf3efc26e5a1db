// Stand-in for Calm Water's camera depth component: nothing is rendered.
using UnityEngine;

namespace CalmWater
{
    public class CameraDepthMode : MonoBehaviour { }
}
