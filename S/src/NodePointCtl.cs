/*
 * Draws the row of floor-progress points on the map panel. Each point gets a fixed index in
 * creation order. Every frame it slides toward x = -140 + (index - preIndex) * 90 and fades its
 * colour. The point at the shared preIndex turns orange, the next three turn white, and the rest
 * fade toward low alpha. Example: one step outside that window, in either direction, gives alpha
 * 0.25, and two steps give 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NodePointCtl : MonoBehaviour
{
    int index;
    public RectTransform rectTrs { get; set; }
    public Image image { get; set; }
    public static int displayCount = 4;
    public static float speed = 5;
    public static float range = 90;
    public static int preIndex = 0;
    public static List<NodePointCtl> ctlList = new List<NodePointCtl>();
    private void Awake()
    {
        rectTrs = GetComponent<RectTransform>();
        image = GetComponent<Image>();
    }
    private void Update()
    {
        rectTrs.anchoredPosition = Vector2.LerpUnclamped(rectTrs.anchoredPosition, new Vector2(-140 + (index - preIndex) * range, rectTrs.anchoredPosition.y), Time.deltaTime * speed);
        if (index == preIndex)
        {
            image.color = Color.LerpUnclamped(image.color, new Color(1, 0.7f, 0.3f, 1), Time.deltaTime * speed);
        }
        else if (index > preIndex && index < preIndex + displayCount)
        {
            image.color = Color.LerpUnclamped(image.color, Color.white, Time.deltaTime * speed);
        }
        else
        {
            float a = 0;
            if (index > preIndex)
                a = 0.5f - Mathf.Abs(index - preIndex - 3) * 0.25f;
            else
                a = 0.5f - Mathf.Abs(index - preIndex) * 0.25f;
            image.color = Color.LerpUnclamped(image.color, new Color(1f, 1f, 1f, a), Time.deltaTime * speed);
        }

    }
    /// <summary>
    /// Places the point at its target x at once, so it does not slide in. It is parented under the
    /// map panel's lineRoot, so MapPanelCtl.lastMapPanelCtl must already be set.
    /// </summary>
    public static NodePointCtl Create(bool boss = false)
    {
        NodePointCtl p = Game.Instantiate<NodePointCtl>(Game.UIObj(boss ? "NodePointBoss" : "NodePoint"));
        p.index = ctlList.Count;
        p.transform.SetAbsParent(MapPanelCtl.lastMapPanelCtl.lineRoot);
        ctlList.Add(p);
        p.rectTrs.anchoredPosition = new Vector2(-140 + (p.index - preIndex) * range, p.rectTrs.anchoredPosition.y);
        return p;
    }
}
