/*
 * Static helpers that turn 0–255 integer channels into Unity colors, turn a Color into lowercase
 * hex text, and map a level to a color from a packed 0xRRGGBB table. SetAlpha is an extension that
 * returns a modified copy, since Color is a struct.
 */
using UnityEngine;

/// <summary>
/// 颜色辅助:0~255的整数颜色,十六进制文本,等级颜色
/// </summary>
public static class ColorHelp
{
    /// <summary>
    /// 等级(稀有度)颜色:白,绿,蓝,紫,橙,红,金,青,粉
    /// </summary>
    static readonly int[] lvColors = { 0xffffff, 0x50ff50, 0x4090ff, 0xb050ff, 0xff9020, 0xff4040, 0xffd700, 0x40ffff, 0xff70c0 };

    public static Color ARGB(int a, int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static Color RGBA(int r, int g, int b, int a)
    {
        return ARGB(a, r, g, b);
    }

    /// <summary>
    /// 转为富文本颜色标签所用的十六进制文本(RRGGBBAA)
    /// </summary>
    public static string To16BitStr(Color color)
    {
        // Each channel is clamped to 0..1 and then truncated, so 0.5 becomes 127 and is written as
        // "7f".
        return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", (int)(Mathf.Clamp01(color.r) * 255), (int)(Mathf.Clamp01(color.g) * 255), (int)(Mathf.Clamp01(color.b) * 255), (int)(Mathf.Clamp01(color.a) * 255));
    }

    public static Color GetLvColor(int lv, float alpha)
    {
        // Out-of-range levels clamp to the table ends: -3 uses the first entry and 20 uses the
        // last.
        int c = lvColors[Mathf.Clamp(lv, 0, lvColors.Length - 1)];
        // The shifts unpack red, green and blue bytes; an alpha of 1 becomes 255.
        return ARGB((int)(alpha * 255), c >> 16, (c >> 8) & 0xff, c & 0xff);
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }
}
