/*
 * Pulses the attached Image by moving its alpha 0.015 per frame between 0 and 1, starting from its
 * current alpha.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TutorialImageAnimation : MonoBehaviour
{
    Image image;
    bool up;
    float a = 1f;
    void OnEnable()
    {
        image = GetComponent<Image>();
        a = image.color.a;
    }

    void Update()
    {
        a += up ? 0.015f : -0.015f;
        if ((a >= 1f) || (a <= 0f))
        {
            up = !up;
        }

        image.color = new Color(1f, 1f, 1f, a);
    }
}
