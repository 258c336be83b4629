/*
 * Pairs a Sprite with either an id or a path; the path constructor also renames the sprite itself
 * to the given name.
 */
using UnityEngine;

/// <summary>
/// Sprite信息
/// </summary>
public class SpriteInfo
{
    public Sprite sprite;
    public string path;
    public int id;

    public SpriteInfo(Sprite sprite, int id)
    {
        this.sprite = sprite;
        this.id = id;
    }

    public SpriteInfo(Sprite sprite, string path, string name)
    {
        this.sprite = sprite;
        this.path = path;
        this.sprite.name = name;
    }
}
