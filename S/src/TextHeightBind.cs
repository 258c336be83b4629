/*
 * Resizes its own RectTransform every frame, in edit mode too, to text's preferred height plus
 * height above and below.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextHeightBind : MonoBehaviour
{
    public Text text;
    private RectTransform rectTransfrom;
    public float height = 8;
    public bool topOffset = true;

    private void Awake()
    {
        this.rectTransfrom = base.GetComponent<RectTransform>();
    }

    void Start()
    {

    }

    void Update()
    {
        if (this.text != null)
        {
            var textHeight = this.text.preferredHeight;

            // With preferredHeight 40 and height 8 the rect is 56 tall; topOffset puts its top 48
            // above the parent's top edge, otherwise flush with it.
            rectTransfrom.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, topOffset ? -textHeight - height : 0, textHeight + height + height);
        }
    }
}
