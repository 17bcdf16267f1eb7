using System;
using UnityEngine;

/// <summary>
/// Packs avatar textures into atlases (a grid of equal cells, at most MaxSize pixels a side) with a
/// named uv rect per texture, and cuts avatars into circles.
/// </summary>
public class AtlasCreator
{
    public const int MaxSize = 2048;

    public class Atlas
    {
        public string name;
        public Texture2D texture;
        public TextureRect[] uvRects;
    }

    public class TextureRect
    {
        public string name;
        public Rect uvRect;
    }

    // Each rect is named after its texture, or after names[i] when names are given.
    public static Atlas[] CreateAtlas(string name, Texture2D[] textures, string[] names = null)
    {
        // No textures give no atlases (null), so a caller that packs only while its atlases are
        // null packs again once textures come.
        if (textures.Length == 0)
            return null;
        int cellWidth = 1, cellHeight = 1;
        foreach (Texture2D texture in textures)
        {
            cellWidth = Mathf.Max(cellWidth, texture.width);
            cellHeight = Mathf.Max(cellHeight, texture.height);
        }
        int columns = Mathf.Min(MaxSize / cellWidth, Mathf.CeilToInt(Mathf.Sqrt(textures.Length)));
        int perAtlas = columns * (MaxSize / cellHeight);
        Atlas[] atlases = new Atlas[(textures.Length + perAtlas - 1) / perAtlas];
        for (int a = 0; a < atlases.Length; a++)
        {
            int first = a * perAtlas;
            int count = Mathf.Min(perAtlas, textures.Length - first);
            int rows = (count + columns - 1) / columns;
            Texture2D texture = new Texture2D(columns * cellWidth, rows * cellHeight);
            texture.SetPixels(new Color[texture.width * texture.height]);
            Atlas atlas = new Atlas { name = name + a, texture = texture, uvRects = new TextureRect[count] };
            texture.name = atlas.name;
            for (int i = 0; i < count; i++)
            {
                Texture2D source = textures[first + i];
                int x = i % columns * cellWidth;
                int y = i / columns * cellHeight;
                texture.SetPixels(x, y, source.width, source.height, source.GetPixels());
                atlas.uvRects[i] = new TextureRect
                {
                    name = names != null ? names[first + i] : source.name,
                    uvRect = new Rect((float)x / texture.width, (float)y / texture.height, (float)source.width / texture.width, (float)source.height / texture.height)
                };
            }
            texture.Apply();
            atlases[a] = atlas;
        }
        return atlases;
    }

    // A width x height copy of source where only the circle (centerX, centerY, radius) is kept; the rest is clear.
    public static Texture2D CalculateTexture(int width, int height, int radius, int centerX, int centerY, Texture source)
    {
        Texture2D image = (Texture2D)source;
        Texture2D texture = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                bool inside = (x - centerX) * (x - centerX) + (y - centerY) * (y - centerY) <= radius * radius;
                texture.SetPixel(x, y, inside ? image.GetPixel(x, y) : Color.clear);
            }
        }
        texture.Apply();
        return texture;
    }

    public static Sprite CreateSprite(Texture2D texture, Rect uvRect)
    {
        Rect rect = new Rect(uvRect.x * texture.width, uvRect.y * texture.height, uvRect.width * texture.width, uvRect.height * texture.height);
        return Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
    }

    // The avatar named name cut out of whichever atlas holds it, or null.
    public static Sprite FindSprite(Atlas[] atlases, string name)
    {
        if (atlases == null)
            return null;
        foreach (Atlas atlas in atlases)
        {
            TextureRect rect = Array.Find(atlas.uvRects, r => r.name == name);
            if (rect != null)
                return CreateSprite(atlas.texture, rect.uvRect);
        }
        return null;
    }
}
