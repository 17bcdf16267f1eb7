using UnityEngine;

/// <summary>
/// The background of a location: the "Parallax_Location" prefab of its number, put under the
/// camera so it stays in view.
/// </summary>
public static class ParallaxSystem
{
    private static GameObject _parallax;

    public static void Create(Transform cameraTransform, int location)
    {
        _parallax = Object.Instantiate(Resources.Load("Parallax_Location" + location)) as GameObject;
        _parallax.transform.SetParent(cameraTransform, false);
    }

    public static void RemoveExistingParallax()
    {
        if (_parallax != null)
            Object.Destroy(_parallax);
    }
}
