/*
 * Rescales and shifts a UI element each time it is enabled, by the ratio of the reference
 * ScreenAspect to the camera's real aspect. The base scale and anchored position are recorded
 * once, so later enables start from them rather than from already changed values.
 */
using UnityEngine;

public class CarScale : MonoBehaviour
{
    [SerializeField]
    private Camera camera;
    public float ScreenAspect = 2.0f;
    private Vector3 defaultLocalScale = Vector3.zero;
    private Vector2 defaultAnchoredPosition;

	void OnEnable ()
    {
	    if (defaultLocalScale == Vector3.zero)
	    {
	        defaultLocalScale = transform.localScale;
	        defaultAnchoredPosition = GetComponent<RectTransform>().anchoredPosition;
	    }

	    
        float screenAspect = ((float)camera.pixelWidth) / (float)camera.pixelHeight;
        transform.localScale = new Vector2(defaultLocalScale.x * (ScreenAspect / screenAspect), defaultLocalScale.y * (ScreenAspect / screenAspect));

	    var rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, defaultAnchoredPosition.y  - (1 - ScreenAspect / screenAspect)* 50);
    }
}
