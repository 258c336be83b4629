/*
 * Plays sptList as a flipbook on the SpriteRenderer, spreading length evenly over the frames, then
 * fires onEndEvent and optionally destroys the object after the last frame.
 */
using System.Collections.Generic;
using UnityEngine;

///
/// 动画绑定组件
///
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFrameAnimaCtl : MonoBehaviour
{

    /// <summary>
    /// 图片
    /// </summary>
    public List<Sprite> sptList = new List<Sprite>();
    /// <summary>
    /// 播放时长
    /// </summary>
    public float length = 1;
    /// <summary>
    /// 结束后自动删除
    /// </summary>
    public bool endToDestroy = true;

    /// <summary>
    /// 计时器
    /// </summary>
    private float timer;
    /// <summary>
    /// 步时
    /// </summary>
    private float stepTime;
    /// <summary>
    /// 步
    /// </summary>
    private int step;
    /// <summary>
    /// 图片渲染器
    /// </summary>
    SpriteRenderer spriteRenderer;

    /// <summary>
    /// 在动画结束后调用
    /// </summary>
    public EventInfo onEndEvent { get; set; }
    
    /// <summary>
    /// 起始
    /// </summary>
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        step = 0;
        if (sptList.Count > 0)
        {
            spriteRenderer.sprite = sptList[0];
        }
    }
    void Start()
    {
        // Time per frame, e.g. length 1 with 4 sprites gives 0.25 s.
        stepTime = length / sptList.Count;
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    void Update()
    {
        if (step <= sptList.Count - 1)
        {
            // Adding to the timer and advancing the frame are in separate branches, so a frame
            // changes on the update after timer reaches stepTime.
            if (timer >= stepTime)
            {
                timer = 0;
                step++;
                // After the last sprite the step wraps to 0, the end event fires, and then the
                // object is destroyed if endToDestroy is set; otherwise the animation loops.
                if (step > sptList.Count - 1)//播放结束则回到原点
                {
                    step = 0;
                    if (onEndEvent != null)
                    {
                        onEndEvent.Invoke();
                    }
                    if (endToDestroy)
                    {
                        Destroy(gameObject);
                    }
                }
                spriteRenderer.sprite = sptList[step];
            }
            else
            {
                timer += Time.deltaTime;
            }
        }

    }

}
