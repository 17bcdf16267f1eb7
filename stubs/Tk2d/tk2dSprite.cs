// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): keep collection, sprite id/name, colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection;
    public int spriteId;
    // The name of the sprite last set (the stand-in's record of SetSprite).
    public string spriteName;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public void SetSprite(tk2dSpriteCollectionData collection, int id)
    {
        Collection = collection;
        spriteId = id;
        spriteName = collection != null && id >= 0 && id < collection.spriteDefinitions.Length ? collection.spriteDefinitions[id].name : null;
    }

    // A name the collection lacks keeps the current sprite id, as 2D Toolkit does.
    public void SetSprite(string name)
    {
        spriteName = name;
        int id = Collection != null ? Collection.GetSpriteIdByName(name) : -1;
        if (id >= 0) spriteId = id;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    // A new object with a MeshRenderer and a tk2dSprite showing the given region of the texture.
    public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
    {
        var go = new GameObject("tk2dSpriteFromTexture");
        go.AddComponent<MeshRenderer>();
        var sprite = go.AddComponent<tk2dSprite>();
        sprite.spriteName = texture != null ? texture.name : null;
        return go;
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}
