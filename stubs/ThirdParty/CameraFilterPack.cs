// Stand-in for Camera Filter Pack effects: not drawn; settings are stored.
using UnityEngine;

public class CameraFilterPack_Blur_Radial_Fast : MonoBehaviour
{
    public float Intensity;
}

public class CameraFilterPack_Distortion_FishEye : MonoBehaviour
{
    public float Distortion;
}
