using UnityEngine;

/// <summary>
/// Jolts the main camera by up to Amplitude each frame while a shake is on.
/// </summary>
[System.Serializable]
public class Shake
{
    public float Amplitude = 0.5f;

    private bool _shaking;

    public void StartShake()
    {
        _shaking = true;
    }

    public void StopShake()
    {
        _shaking = false;
    }

    public void ShakeTool()
    {
        if (!_shaking)
            return;
        Camera.main.transform.position += new Vector3(Random.Range(-Amplitude, Amplitude), Random.Range(-Amplitude, Amplitude), 0);
    }
}
