/*
 * Keeps a UI element over a point in the 3D world. Each frame it follows the bounds of bind or,
 * when bind is unset, the position of bindTransform, and hides its graphics while the target's own
 * GameObject is inactive. RenewAim projects the world point through the main camera to the screen
 * and back through the UI camera.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIBindCtl : MonoScriptBase
{
    public enum AnthorType
    {
        Top,
        Center,
        Bottom,
    }

    public Collider bind { get; set; }
    public Transform bindTransform { get; set; }
    public AnthorType anthorType;
    public Vector2 offset;
    private RectTransform rectTrs;

    public override void OnAwake()
    {
        rectTrs = base.GetComponent<RectTransform>();
    }

    void Start()
    {

    }

    public void RenewAim(Vector3 v3, Vector2 offect)
    {
        v3 = GameManager.mainCamera.WorldToScreenPoint(v3);
        // The depth is minus the UI camera's z, which lands on the z = 0 plane when that camera
        // sits on negative z looking along +z; z is then zeroed.
        v3 = GameManager.uiCamera.ScreenToWorldPoint(new Vector3(v3.x, v3.y, -GameManager.uiCamera.transform.position.z));
        v3.z = 0;
        this.transform.position = v3;
        // Offsets are added to anchoredPosition after the position is set, so both act in UI units
        // from the projected point.
        this.rectTrs.anchoredPosition += this.offset + offect;
    }

    public void RenewAim(Vector3 v3)
    {
        RenewAim(v3, Vector2.zero);
    }

    private bool shown = true;

    /// <summary>
    /// Hides by switching its graphics off, not itself, so Update keeps running and shows them
    /// again when the target returns. Acts only when the target's state changes.
    /// </summary>
    private void Show(bool active)
    {
        if (active == shown) return;
        shown = active;
        foreach (var graphic in GetComponentsInChildren<Graphic>()) graphic.enabled = active;
    }

    public void Update()
    {
        if (bind != null)
        {
            Show(this.bind.gameObject.activeSelf);
            if (this.bind.gameObject.activeSelf)
            {
                var v3 = Vector3.zero;
                if (anthorType == AnthorType.Top)
                {
                    // Top and Bottom take the bounds centre plus or minus half the height; a
                    // centre at y 1 with height 2 gives y 2 or 0.
                    v3 = bind.bounds.center + bind.bounds.size.y * 0.5f * Vector3.up;
                }
                else if (anthorType == AnthorType.Center)
                {
                    v3 = bind.bounds.center;
                }
                else if (anthorType == AnthorType.Bottom)
                {
                    v3 = bind.bounds.center - bind.bounds.size.y * 0.5f * Vector3.up;
                }
                RenewAim(v3);
            }
        }
        else if (bindTransform != null)
        {
            Show(this.bindTransform.gameObject.activeSelf);
            if (this.bindTransform.gameObject.activeSelf)
            {
                RenewAim(this.bindTransform.position);
            }
        }
    }
}
