/*
 * Runs a spawned effect object. Each frame, Update sets the particle playback speed from a bound
 * animation player or from a parent effect's binding, or else eases it back to 1. It counts the
 * lifetime at that speed and destroys the object when the lifetime runs out. The static Create
 * methods instantiate a named effect under a parent. The collision-box methods hook the animation
 * player so that an animation event builds a ColliderCtl at a mirrored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectCtl : MonoScriptBase
{
    private OrderHelp orderHelp;
    public float lifeTime;
    private float lifeTimer = 0;
    /// <summary>
    /// When this effect has no binding of its own, Update copies the parent's bound speed directly.
    /// </summary>
    public EffectCtl parent;

    private SerializeAnimationPlayer bind;
    public UnityEngine.ParticleSystem parSys { get; private set; }
    public SerializeAnimationPlayer aniPlayer { get; private set; }
    public SpriteFrameAnimaCtl sptAniCtl { get; private set; }

    public bool loadSptAni;
    public bool loadAniPlayer;

    private float bindTime;
    private float bindTimer;
    /// <summary>
    /// Holds the latest nonzero bound speed, so a bound animation paused at speed 0 does not freeze
    /// the particles.
    /// </summary>
    private float lastRealSpeed;
    public override void OnAwake()
    {
        parSys = GetComponent<UnityEngine.ParticleSystem>();
        orderHelp = GetComponent<OrderHelp>();

        if (Game.isEditor && !Game.isPlaying && parent == null)
        {
            lifeTime = parSys.startLifetime;
        }

        // A non-looping system with no lifetime set takes startLifetime; a looping one left at 0
        // is never destroyed by Update.
        if (parSys != null && !parSys.loop && lifeTime == 0)
        {
            lifeTime = parSys.startLifetime;
        }
        if (loadAniPlayer)
        {
            aniPlayer = GetComponent<SerializeAnimationPlayer>();
        }
        if (loadSptAni)
        {
            sptAniCtl = GetComponent<SpriteFrameAnimaCtl>();
        }
    }
    public void OrderBind(OrderHelp orderHelp)
    {
        this.orderHelp.parent = orderHelp;
    }

    /// <summary>
    /// The default float.MaxValue keeps the binding for the whole life of the effect. A finite
    /// bindTime drops the binding once that much frame time has accumulated, and Update then eases
    /// the speed back to 1.
    /// </summary>
    public void BindAniSpeed(SerializeAnimationPlayer bind, float bindTime = float.MaxValue)
    {
        this.bind = bind;
        this.bindTime = bindTime;
        bindTimer = 0;
    }

    private void Update()
    {
        float time = Game.RealDeltaTime(true);
        if (parSys != null)
        {
            if (bind != null)
            {
                if (bind.realSpeed != 0)
                {
                    lastRealSpeed = bind.realSpeed;
                }

                if (bindTimer >= bindTime)
                {
                    bind = null;
                }
                else
                {
                    bindTimer += time;
                    parSys.playbackSpeed = lastRealSpeed;
                }
            }
            else if (parent != null && parent.bind != null)
            {
                parSys.playbackSpeed = parent.bind.realSpeed;
            }
            else
            {
                // An unclamped lerp with the frame time as factor moves the speed part of the way
                // to 1 each frame; for example, a speed of 2 with time 0.016 becomes 1.984.
                parSys.playbackSpeed = Mathf.LerpUnclamped(parSys.playbackSpeed, 1, time);
            }

            if (lifeTime != 0)
            {
                if (lifeTimer >= lifeTime)
                {
                    Destroy(gameObject);
                }
                else
                {
                    // Lifetime advances at playback speed, so a 2-second lifetime at speed 0.5
                    // takes about 4 seconds of frame time.
                    lifeTimer += time * parSys.playbackSpeed;
                }
            }
        }
        else if (lifeTime != 0)
        {
            if (lifeTimer >= lifeTime)
            {
                Destroy(gameObject);
            }
            else
            {
                lifeTimer += time;
            }
        }
    }

    public int faceRate
    {
        get { if (transform == null) return -1; return transform.localScale.x > 0 ? 1 : -1; }
        set
        {
            if (transform == null)
            {
                return;
            }
            // A value of 1 sets a negative x scale and any other value sets a positive one; the
            // magnitude is kept either way.
            if (value == 1)
            {
                GameHelp.SetLocalScaleX(transform, -Mathf.Abs(transform.localScale.x));
            }
            else
            {
                GameHelp.SetLocalScaleX(transform, Mathf.Abs(transform.localScale.x));
            }
        }
    }

    public ColliderCtl AddAniCollisionBoxEvent(CharaCtl bind, EventInfo collisionEvent, EventInfo timeEndEvent = null, float time = 0, Transform bindTrs = null)
    {
        // The box is made at once, inactive, and is placed and switched on by the animation event.
        ColliderCtl collider = ColliderCtl.Create(Vector3.zero, Vector3.zero, collisionEvent, timeEndEvent, time, bindTrs);
        collider.gameObject.SetActive(false);
        // Replaces aniPlayer's startEndEvent, so aniPlayer must have been loaded through
        // loadAniPlayer. The outer event carries the tag, the hit and end events, the transform
        // and the box as params, and passes them on to the event it adds.
        aniPlayer.startEndEvent = new EventInfo((_e) =>
        {
            aniPlayer.AddEvent(new EventInfo((e) =>
            {
                var boxCollider = e.GetParams<ColliderCtl>(3);

                // Position and size come from the animation event's invoke params, which are
                // cleared once they are read.
                var localPos = e.GetInvokeParams<Vector3>(0);
                var localSize = e.GetInvokeParams<Vector3>(1);
                e.ClearInvokeParams();
                // Mirrors the box offset by the character's facing, then makes it relative to this
                // transform.
                localPos.x *= bind.faceRate;

                localPos = transform.ForLocalAddPosition(localPos);

                ((BoxCollider)boxCollider.bindCollider).size = localSize;
                boxCollider.transform.position = localPos;
                boxCollider.gameObject.SetActive(true);
            }, _e.GetParams<string>(0), _e.GetParams<EventInfo>(1), _e.GetParams<EventInfo>(2), _e.GetParams<Transform>(3), _e.GetParams<ColliderCtl>(4)));
        }, string.Empty, collisionEvent.tag, collisionEvent, timeEndEvent, bindTrs, collider);
        return collider;
    }

    public ColliderCtl AddAtkBoxEvent(CharaCtl.AtkBoxEventParamsInfo pars, CharaCtl bind)
    {
        // Scales the self hit-sleep rate by attack speed; for example, 0.4 at atkSpeed 2 becomes
        // 0.2.
        pars.hitSleepRateSelf /= bind.info.atkSpeed;
        return AddAniCollisionBoxEvent(bind, bind.GetAtkBoxEventInfo(pars), null, pars.boxTime, transform);
    }

    // 创建
    public static EffectCtl Create(Transform parent, Vector3 localPosition, string name, float lifeTime = 0)
    {
        var obj = Game.Instantiate<EffectCtl>(Game.EObj(name));
        // A lifeTime of 0 keeps the value from the prefab or from OnAwake.
        if (lifeTime != 0)
        {
            obj.lifeTime = lifeTime;
        }
        obj.transform.SetAbsParent(parent);
        obj.transform.localPosition = localPosition;
        return obj;
    }

    public static EffectCtl Create(Vector3 position, string name, float lifeTime = 0)
    {
        var obj = Create(GameManager.objRoot, position, name, lifeTime);
        // The world position was first applied as a local position; this line sets the real world
        // position under objRoot.
        obj.transform.position = position;
        return obj;
    }
}
