/*
 * Lets the inspector drive a shared WeatherSystem from a camera object. Start initialises the
 * system with this camera, and each frame Update forwards changes to the selected effect and the
 * movement flag, then optionally scrolls the camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class TestWeather : MonoBehaviour
{
    WeatherType pEffect;

    [Space(10)]
    [Header("Change this to see effect")]
    public WeatherType effect;
    [Space(10)]

    public bool moveWithCamera;
    [Space(10)]

    public Vector2 moveCameraSpeed = Vector2.zero;

    void Start()
    {
        WeatherSystem.instance.Init(true, GetComponent<Camera>());

        // pEffect still holds its default value here, so a different inspector choice is applied
        // by Update's comparison on the first frame.
        WeatherSystem.instance.EnableEffect(pEffect);
    }

    void Update()
    {
        if (pEffect != effect)
        {
            pEffect = effect;
            WeatherSystem.instance.EnableEffect(pEffect);
        }

        if (moveWithCamera != WeatherSystem.instance.Move)
        {
            WeatherSystem.instance.Move = moveWithCamera;
        }

        if (moveWithCamera)
        {
            // Unscaled time keeps the scroll speed independent of Time.timeScale.
            transform.position += new Vector3(moveCameraSpeed.x * Time.unscaledDeltaTime, moveCameraSpeed.y * Time.unscaledDeltaTime, 0);
        }
    }
}
