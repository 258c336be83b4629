/*
 * Skill icon placed under a battle panel's skillIconRoot. A click destroys the object held in
 * lastLightObj, which is static and so shared by all icons. Releasing the pointer destroys
 * frameCtl's object when one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SkillIconCtl : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

    private BattlePanelCtl panetCtl;
    private MsgFrameCtl frameCtl;

    void Start() {
        if (panetCtl == null) {
            // Create assigns panetCtl right after instantiation, before Start runs, so this scene
            // search only covers icons made another way.
            panetCtl = FindObjectOfType<BattlePanelCtl>();
        }
    }

    void Update() {
    }

    static GameObject lastLightObj = null;

    public void OnPointerClick(PointerEventData eventData) {
        Destroy(lastLightObj);
    }

    public void OnPointerDown(PointerEventData eventData) {
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (frameCtl != null) {
            Destroy(frameCtl.gameObject);
        }
    }

    public static void Create(BattlePanelCtl panetCtl) {
        SkillIconCtl ctl = Game.Instantiate<SkillIconCtl>(Game.UIObj("SkillIcon"));
        ctl.panetCtl = panetCtl;
        GameHelp.SetAbsParent(ctl.transform, panetCtl.skillIconRoot.transform);
    }
}
