using UnityEngine;

/// <summary>
/// Holds the level's weather effect: level triggers switch it on and off as they come into view,
/// and with Move set it travels with the camera.
/// </summary>
public class WeatherSystem : MonoBehaviour
{
    private static WeatherSystem _instance;

    public static WeatherSystem instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("WeatherSystem").AddComponent<WeatherSystem>();
            return _instance;
        }
    }

    public bool Move = true;

    private Camera _camera;
    private GameObject _effect;

    public void Init(bool move, Camera camera)
    {
        Move = move;
        _camera = camera;
    }

    /// <summary>Replaces the current effect; None leaves no effect.</summary>
    public void EnableEffect(WeatherType type)
    {
        if (_effect != null)
            Destroy(_effect);
        _effect = type == WeatherType.None ? null : Instantiate(Resources.Load("Weather_" + type)) as GameObject;
    }

    public void OnWeather(Vector3 position)
    {
        if (_effect == null)
            return;
        _effect.transform.position = position;
        _effect.SetActive(true);
    }

    public void OffWeather(Vector3 position)
    {
        if (_effect != null)
            _effect.SetActive(false);
    }

    void LateUpdate()
    {
        if (!Move || _effect == null)
            return;
        var view = (_camera != null ? _camera : Camera.main).transform.position;
        _effect.transform.position = new Vector3(view.x, view.y, _effect.transform.position.z);
    }
}
