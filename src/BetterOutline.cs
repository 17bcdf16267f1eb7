/*
 * Outline effect for UI Text that draws eight offset copies of the glyph mesh in the effect color,
 * four along the diagonals and four along the axes, beneath the original glyphs. When the text
 * uses the Fancy Text shader, it clears the second UV set on the outline copies only.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[AddComponentMenu("UI/ToJ Effects/Better Outline", 0)]
public class BetterOutline : UnityEngine.UI.Shadow
{
    protected BetterOutline()
    {
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!base.IsActive())
        {
            return;
        }
        List<UIVertex> list = new List<UIVertex>();
        vh.GetUIVertexStream(list);
        int count = list.Count;
        int start3 = 0;
        int item = 0;
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                if (dx != 0 && dy != 0)
                {
                    start3 = item;
                    item = list.Count;
                    // ApplyShadowZeroAlloc recolors and offsets the range in place and appends
                    // untouched copies, so the originals always sit at the list tail and the next
                    // call takes that tail as its range. The 0.707 factor scales the diagonal
                    // offsets by about one over root two so their length matches the axis ones.
                    base.ApplyShadowZeroAlloc(list, effectColor, start3, list.Count, (float)dx * effectDistance.x * 0.707f, dy * effectDistance.y * 0.707f);
                }
            }
        }
        start3 = item;
        item = list.Count;
        base.ApplyShadowZeroAlloc(list, effectColor, start3, list.Count, -effectDistance.x, 0f);
        start3 = item;
        item = list.Count;
        base.ApplyShadowZeroAlloc(list, effectColor, start3, list.Count, effectDistance.x, 0f);
        start3 = item;
        item = list.Count;
        base.ApplyShadowZeroAlloc(list, effectColor, start3, list.Count, 0f, -effectDistance.y);
        start3 = item;
        item = list.Count;
        base.ApplyShadowZeroAlloc(list, effectColor, start3, list.Count, 0f, effectDistance.y);
        // FancyText stuff
        if (GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text"))
        {
            // After eight passes the list holds nine times the original count with the outline
            // copies first; with 6 original vertices that is 54, and only the first 48 are changed
            // here.
            for (int i = 0; i < list.Count - count; i++)
            {
                UIVertex item2 = list[i];
                item2.uv1 = new Vector2(0f, 0f);
                list[i] = item2;
            }
        }
        vh.Clear();
        vh.AddUIVertexTriangleStream(list);
    }
}
