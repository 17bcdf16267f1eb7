// Stand-in for Camera Filter Pack's CameraFilterPack_Distortion_FishEye image effect: nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Distortion_FishEye : MonoBehaviour
{
}
