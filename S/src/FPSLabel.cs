/*
 * Counts frames over each circleTime window and shows the count divided by circleTime on a Text
 * component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSLabel : MonoBehaviour
{
    public float circleTime = 0.5f;
    private float timer = 0;
    private float fps = 0;
    private Text label;

    private void Awake()
    {
        label = gameObject.GetComponent<Text>();
    }

    private void Update()
    {
        if (timer < circleTime)
        {
            timer += Time.deltaTime;
            fps++;
        }
        else
        {
            timer = 0;
            // For example, 30 frames in 0.5 seconds shows FPS:60.
            label.text = "FPS:" + (fps / circleTime).ToString("f0");
            fps = 0;
        }
    }
}
