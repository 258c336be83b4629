/*
 * Fades an Image's alpha toward 0 or 1 every frame, with Shadow and Gone choosing the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShadyCtl : MonoBehaviour
{
    Image image;//Alpha的Image
    float interludetime = 0.2f;//插补的时间
    bool goneState = true;//消失状态


    public ShadyCtl()
    {

    }
    //显示
    public void Shadow()
    {
        goneState = false;
    }
    //消失
    public void Gone()
    {
        goneState = true;

    }
    public void Update()
    {
        //看消失状态，让颜色到1/0(慢慢变换)
        if (goneState)
        {
            // Each frame closes deltaTime/0.2 of the remaining gap, e.g. about 8% at 60 fps, so
            // the alpha nears its target without reaching it exactly; being unclamped, a frame
            // longer than 0.2 s overshoots.
            image.color = Color.LerpUnclamped(image.color, GameHelp.SetAlpha(image.color, 0), Time.deltaTime / interludetime);
        }
        else
        {
            image.color = Color.LerpUnclamped(image.color, GameHelp.SetAlpha(image.color, 1), Time.deltaTime / interludetime);
        }
    }
    //获取Image组件
    void Awake()
    {
        image = GetComponent<Image>();
    }

}
