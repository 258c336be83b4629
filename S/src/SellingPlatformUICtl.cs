/*
 * Label that follows an item and shows its gold value. Create instantiates the prefab and binds
 * its UIBindCtl to the item's transform. It then writes itemBase.gold into the child Text and
 * passes the label to GameManager.SetUIParent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SellingPlatformUICtl : MonoBehaviour {
    public Text text { get; set; }

    public UIBindCtl uiBindCtl { get; set; }

    void Awake() {
        // Awake runs during instantiation of an active prefab, so Create can use text and
        // uiBindCtl immediately.
        text = transform.Find("Text").GetComponent<Text>();
        uiBindCtl = GetComponent<UIBindCtl>();
    }

    public static SellingPlatformUICtl Create(ItemCtl itemCtl) {
        SellingPlatformUICtl ctl = Game.Instantiate<SellingPlatformUICtl>(Game.UIObj("SellingPlatformUI"));
        ctl.uiBindCtl.bindTransform = itemCtl.transform;
        ctl.text.text = itemCtl.itemBase.gold.ToString();
        GameManager.SetUIParent(ctl);
        return ctl;
    }
}
