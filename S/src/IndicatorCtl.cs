/*
 * Ties an aiming indicator to a transform and turns screen positions into points on the ground.
 * Bind must run first: it stores the aim colour, the indicator kind, the activation event and the
 * target-filtering delegate, then reparents the object under the game's root and moves it onto the
 * bound transform.
 */
using UnityEngine;

public class IndicatorCtl : MonoBehaviour
{
    public enum IndicatorType
    {
        FixedCircle,
        FixedSector,
        FixedRect,
        DynamicCircle
    }
    protected IndicatorType indicatorType;
    public EventInfo activeEvent;
    public OnIndicatorScreening screeningEvent;
    protected Transform bind;
    protected Color aimColor;
    public delegate bool OnIndicatorScreening(CharaCtl chara);

    public void Bind(Transform bind, Color aimColor, IndicatorType indicatorType,EventInfo activeEvent,OnIndicatorScreening screeningEvent)
    {
        this.bind = bind;
        this.aimColor = aimColor;
        this.indicatorType = indicatorType;
        this.activeEvent = activeEvent;
        this.screeningEvent = screeningEvent;
        GameHelp.SetAbsParent(transform, GameManager.objRoot);
        transform.position = bind.transform.position;
    }

    /// <summary>
    /// Casts from the main camera through a screen point against the ground collider only, up to
    /// 100 units; on a miss it returns false and leaves hitPoint as the caller passed it.
    /// </summary>
    public bool GetGroundHitPoint(Vector2 pos, ref Vector3 hitPoint)
    {
        RaycastHit raycastHit = new RaycastHit();
        Ray ray = GameManager.mainCamera.ScreenPointToRay(pos);
        if (GameManager.groundCollider.Raycast(ray, out raycastHit, 100) && raycastHit.collider.gameObject.GetInstanceID() == GameManager.groundCollider.gameObject.GetInstanceID())
        {
            hitPoint = raycastHit.point;
            return true;
        }
        return false;
    }

}
