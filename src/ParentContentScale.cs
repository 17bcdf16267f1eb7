/*
 * Rescales this RectTransform every frame so its rect fills its parent's rect, times k; at k 1, a
 * 200×100 child in a 400×400 parent gets scale 2×4.
 */
using UnityEngine;

public class ParentContentScale : MonoBehaviour
{
    private RectTransform parentTransform;
    private RectTransform myTransform;
    [Range (0.01f, 2f)]
    public float k = 1f;

    private void OnEnable()
    {
        parentTransform = transform.parent.GetComponent<RectTransform>();
        myTransform = transform.GetComponent<RectTransform>();
    }

    private void Update()
    {
        float sx = parentTransform.rect.width / myTransform.rect.width;
        float sy = parentTransform.rect.height / myTransform.rect.height;

        transform.localScale = new Vector3(sx, sy, 1) * k;
    }
}
