/*
 * Spells a string in world space as one SpriteRenderer child per character, each sprite found in
 * the font's glyph list by the style prefix plus the character. SetLabelName must run before
 * SetStr, which reads labelName and fontInfo. Only instances made by Create set fadoutState, so
 * only they drift, fade and destroy themselves in Update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精灵数字:用字体(FontInfoCtl)的字形精灵在世界空间里拼出字符串,Create生成的数字上飘后淡出
/// </summary>
public class SpriteNumCtl : MonoBehaviour
{
    /// <summary>
    /// 字间距
    /// </summary>
    public float space = 0.2f;

    FontInfoCtl fontInfo;
    string labelName = string.Empty;
    List<SpriteRenderer> renderList = new List<SpriteRenderer>();
    bool fadoutState;
    Vector3 force;
    float alphaTimer;
    float alpha = 1;

    /// <summary>
    /// 设置样式和字体
    /// </summary>
    /// <param name="labelName">样式,为字形键的前缀(如"Gold"的"Gold5")</param>
    /// <param name="fontName">字体预设体(带FontInfoCtl)的名字</param>
    public void SetLabelName(string labelName, string fontName)
    {
        this.labelName = labelName;
        fontInfo = Game.SObj("Font/" + fontName).GetComponent<FontInfoCtl>();
    }

    /// <summary>
    /// 以当前样式的字形重建字符串,居中排列
    /// </summary>
    public void SetStr(string str)
    {
        // Earlier glyph objects are destroyed and the list cleared, so each call replaces the text
        // rather than appending to it.
        foreach (var render in renderList)
        {
            Destroy(render.gameObject);
        }
        renderList.Clear();
        for (int i = 0; i < str.Length; i++)
        {
            var render = new GameObject(str[i].ToString()).AddComponent<SpriteRenderer>();
            render.transform.SetParent(transform, false);
            // Centers the row on the parent: for three characters with space 0.2, the offsets are
            // -0.2, 0 and 0.2.
            render.transform.localPosition = new Vector3((i - (str.Length - 1) * 0.5f) * space, 0, 0);
            string key = labelName + str[i];
            render.sprite = fontInfo.infoList.Find(info => info.key == key).sprite;
            renderList.Add(render);
        }
    }

    void Update()
    {
        if (!fadoutState)
            return;
        transform.position += force * Time.deltaTime;
        // Velocity loses a fraction 2 × deltaTime of itself each frame; at 60 fps about 0.967 of
        // it remains per frame.
        force -= force * Time.deltaTime * 2;
        // For the first 0.35 s only the timer advances; after that alpha falls 2 per second, so a
        // fade from 1 takes 0.5 s and ends in Destroy.
        if (alphaTimer > 0.35f)
        {
            alpha -= Time.deltaTime * 2;
            foreach (var render in renderList)
            {
                Color color = render.color;
                color.a = alpha;
                render.color = color;
            }
            if (alpha <= 0)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            alphaTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// 在世界坐标处生成上飘淡出的数字
    /// </summary>
    /// <param name="style">样式:""(我方受伤),"Crit","Enemy","Healing","Gold","Thunder","Bleedy","Burn","Poisoning"</param>
    public static SpriteNumCtl Create(Vector3 position, string text, string style)
    {
        var numCtl = new GameObject("SpriteNum").AddComponent<SpriteNumCtl>();
        GameHelp.SetAbsParent(numCtl.transform, GameManager.objRoot);
        numCtl.transform.position = position;
        numCtl.fadoutState = true;
        // Random sideways speed between -1 and 1, with an upward speed of 3.
        numCtl.force = new Vector3(GameHelp.Random(-1f, 1f), 3, 0);
        numCtl.SetLabelName(style, "Default");
        numCtl.SetStr(text);
        return numCtl;
    }
}
