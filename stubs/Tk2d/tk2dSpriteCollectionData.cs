// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a named sprite collection (its sprite definitions, by id = index).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string assetName = "";
    public string spriteCollectionName = "";
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
        return -1;
    }
}
