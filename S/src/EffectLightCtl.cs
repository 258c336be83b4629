/*
 * Rotates a light effect toward a fixed point or a followed transform. Angles are measured
 * relative to the z rotation the object had when first read. Create spawns the named effect
 * prefab, aims it once and picks the mode. In AimTrs mode Update re-aims every frame. In AimPoint
 * mode Update grows width toward maxWidth and then advances heightTimer.
 */
using UnityEngine;

public class EffectLightCtl : MonoBehaviour
{
    /// <summary>
    /// float.MinValue marks the starting rotation as not yet captured. The first read of orgAngle
    /// stores the current z.
    /// </summary>
    private float _orgAngle = float.MinValue;
    [HideInInspector]
    public float maxWidth;
    private float heightTimer;
    private float width;
    private float height;
    private float orgHeight;
    public enum TYPE
    {
        AimPoint, AimTrs
    }
    public TYPE type = TYPE.AimPoint;
    public Transform aimTrs;

    public float orgAngle
    {
        get
        {
            if (_orgAngle == float.MinValue)
            {
                _orgAngle = transform.eulerAngles.z;
            }
            return _orgAngle;
        }
    }
    /// <summary>
    /// With orgAngle 30 and z at 90 this returns 60, and setting 60 writes z = 90.
    /// </summary>
    public float angle
    {
        get
        {
            return transform.eulerAngles.z - orgAngle;
        }
        set
        {
            transform.eulerAngles = GameHelp.SetZ(transform.eulerAngles, value + orgAngle);
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (type == TYPE.AimTrs)
        {
            LightAim();
        }
        else if (type == TYPE.AimPoint)
        {
            if (width < maxWidth)
            {
                // Width grows at maxWidth × 50 per second, so it reaches maxWidth in about 0.02 s
                // and is clamped there.
                width += Time.deltaTime * maxWidth * 50;

                if (width > maxWidth)
                    width = maxWidth;
            }
            else
            {
                RenewHeight();
            }
        }
    }

    private void RenewHeight()
    {
        // The timer stops once past 0.5 and advances by Game.RealDeltaTime rather than
        // Time.deltaTime.
        if (heightTimer > 0.5f)
        {
            return;
        }
        heightTimer += Game.RealDeltaTime();
    }

    public void LightAim()
    {
        if (aimTrs != null)
        {
            angle = 360 - GameHelp.GetAngle(transform.position, aimTrs.position);
        }
        RenewHeight();
    }

    public static EffectLightCtl Create(Vector3 position, Vector3 aimPosition,string lightName)
    {
        var lightObj = Game.Instantiate<EffectLightCtl>(Game.EObj(lightName));
        lightObj.transform.position = position;
        // Setting angle here is the first access, so orgAngle is captured from the prefab's own
        // rotation.
        lightObj.angle = 360 - GameHelp.GetAngle(position, aimPosition);
        lightObj.type = TYPE.AimPoint;
        return lightObj;
    }

    public static EffectLightCtl Create(Vector3 position, Transform aimTrs,string lightName)
    {
        // aimTrs must not be null, since its position is read at once.
        var lightObj = Create(position, aimTrs.position, lightName);
        lightObj.aimTrs = aimTrs;
        lightObj.type = TYPE.AimTrs;
        return lightObj;
    }
}
