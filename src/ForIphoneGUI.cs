/*
 * Once, at startup, shifts two pairs of elements sideways when the screen is exactly 2436 pixels
 * wide, and otherwise leaves them alone. ThisGui chooses the pair: the RectTransforms move inward
 * by the delta fields, or the Transforms move outward by 70 units each.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForIphoneGUI : MonoBehaviour
{
    public bool ThisGui = false;
    public RectTransform left, right;
    public Transform leftF, rightF;
    public int leftdelta = 50;

    public int rightdelta = 25;

    void Start()
    {

        int rez = Screen.width;
        Debug.Log(rez);
        
        if (rez == 2436)
        {
            if (ThisGui == true)
            {
                // Only x changes: left gains leftdelta and right loses rightdelta, so with the
                // defaults left moves 50 right and right moves 25 left.
                left.anchoredPosition = new Vector2(left.anchoredPosition.x + leftdelta, left.anchoredPosition.y);
                right.anchoredPosition = new Vector2(right.anchoredPosition.x - rightdelta, right.anchoredPosition.y);
            }
            else
            {
                // The two-argument Vector3 constructor sets z to 0, so any existing local z on
                // these transforms is reset.
                leftF.localPosition = new Vector3(leftF.localPosition.x - 70f, leftF.localPosition.y);
                rightF.localPosition = new Vector3(rightF.localPosition.x + 70f, rightF.localPosition.y);
            }

        }
    }

  
}
