using System.Collections.Generic;
using UnityEngine;
using S.Serialize;

/// <summary>
/// 精灵图集打包
/// </summary>
public static class SpritePackManager
{
    const int padding = 2;

    /// <summary>
    /// Lays the textures out in rows, tallest first, padding pixels apart; one that no longer fits
    /// in maxSize by maxSize starts a new atlas. Each sprite keeps its sheet entry's name, pivot
    /// and border and its pixelsPerUnit, and is registered under its path.
    /// </summary>
    public static void PackAllTextures(List<TextureInfo> texInfoList, int maxSize = 4096)
    {
        var list = new List<TextureInfo>(texInfoList);
        list.Sort((a, b) => b.texture.height.CompareTo(a.texture.height));
        var page = new List<(TextureInfo info, int x, int y)>();
        int x = 0, y = 0, rowHeight = 0, width = 0, height = 0;
        foreach (var info in list)
        {
            int w = info.texture.width, h = info.texture.height;
            if (x > 0 && x + w > maxSize)
            {
                x = 0;
                y += rowHeight + padding;
                rowHeight = 0;
            }
            if (page.Count > 0 && y + h > maxSize)
            {
                Pack(page, width, height);
                page.Clear();
                x = y = rowHeight = width = height = 0;
            }
            page.Add((info, x, y));
            width = Mathf.Max(width, x + w);
            height = Mathf.Max(height, y + h);
            rowHeight = Mathf.Max(rowHeight, h);
            x += w + padding;
        }
        if (page.Count > 0)
        {
            Pack(page, width, height);
        }
    }

    static void Pack(List<(TextureInfo info, int x, int y)> page, int width, int height)
    {
        var atlas = new Texture2D(width, height);
        var pixels = new Color[width * height];
        foreach (var p in page)
        {
            var tex = p.info.texture;
            var src = tex.GetPixels(0, 0, tex.width, tex.height);
            for (int j = 0; j < tex.height; j++)
            {
                System.Array.Copy(src, j * tex.width, pixels, (p.y + j) * width + p.x, tex.width);
            }
        }
        atlas.SetPixels(pixels);
        atlas.Apply();
        foreach (var p in page)
        {
            var meta = p.info.spriteMetaData;
            var rect = new Rect(p.x, p.y, p.info.texture.width, p.info.texture.height);
            p.info.spt = Sprite.Create(atlas, rect, meta.pivot, p.info.pixelsPerUnit, 0, SpriteMeshType.Tight, meta.border);
            p.info.spt.name = meta.name;
            SerializeHelp.AddResObj(p.info.path, p.info.spt);
        }
    }
}
