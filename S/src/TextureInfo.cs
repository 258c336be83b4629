/*
 * Holds a Texture2D together with the path, sprite metadata and pixels-per-unit used for it. One
 * constructor loads the texture by path, one copies the pixels of an existing sprite's rect into a
 * new texture and sets sptState, and one wraps a texture it is given.
 */
using UnityEngine;
using S.Serialize;

/// <summary>
/// 纹理信息
/// </summary>
public class TextureInfo
{
    public TextureInfo(string path, float pixelsPerUnit = 100, SpriteMetaData? spriteMetaData = null)
    {
        this.path = path;
        texture = SerializeHelp.GetResObject(path, typeof(Texture2D).FullName) as Texture2D;

        // Without metadata the field keeps its default value.
        if (spriteMetaData != null)
        {
            this.spriteMetaData = spriteMetaData.Value;
        }
        this.pixelsPerUnit = pixelsPerUnit;
        texture.name = this.path;
        sptState = false;
    }

    /// <summary>
    /// 已从精灵裁剪出来的纹理
    /// </summary>
    /// <param name="spt"></param>
    public TextureInfo(Sprite spt)
    {
        id = spt.GetInstanceID();
        this.spt = spt;
        // The pivot is stored as a fraction of the rect: a pivot of (16, 8) in a 32×16 rect gives
        // (0.5, 0.5).
        pivot = new Vector2(spt.pivot.x / spt.rect.width, spt.pivot.y / spt.rect.height);
        texture = new Texture2D((int)spt.rect.width, (int)spt.rect.height);
        // GetPixels needs the source texture to be readable; Apply uploads the copied pixels.
        texture.SetPixels(spt.texture.GetPixels((int)spt.rect.x, (int)spt.rect.y, (int)spt.rect.width, (int)spt.rect.height));
        texture.Apply();
        sptState = true;
    }

    public TextureInfo(string path, Texture2D texture, float pixelsPerUnit, SpriteMetaData spriteMetaData)
    {
        this.path = path;
        this.texture = texture;
        this.spriteMetaData = spriteMetaData;
        this.pixelsPerUnit = pixelsPerUnit;
        this.texture.name = this.path;
        sptState = false;
    }

    /// <summary>
    /// 图片路径
    /// </summary>
    public string path { get; set; }

    public Texture2D texture;
    public Sprite spt;
    public int id;
    public Vector2 pivot;
    public SpriteMetaData spriteMetaData;
    public float pixelsPerUnit;
    public bool sptState;
}
