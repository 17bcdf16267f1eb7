// Stand-in for Camera Filter Pack's CameraFilterPack_Distortion_FishEye image effect: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Distortion_FishEye : MonoBehaviour
{
    public Shader SCShader;
    [Range(0f, 1f)]
    public float Distortion = 0.5f;
}
