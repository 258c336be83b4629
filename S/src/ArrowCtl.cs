/*
 * Drives a spawned projectile. Create instantiates it, attaches a child ColliderCtl that carries
 * the hit event, and forwards each collision to onCollisionEvent. On every physics step Renew may
 * steer toward a target transform through a jittered two-stage lerp. It then turns the Z rotation
 * along the movement and destroys the object when it sinks to y 0.1 or its lifetime runs out,
 * calling onEndEvent first.
 */
using UnityEngine;

public class ArrowCtl : MonoBehaviour {

    public EventInfo onEndEvent { get; set; }
    public EventInfo onCollisionEvent { get; set; }

    public bool autoAim = false;
    private bool aimLerpState = false;

    public Transform aimTrs { get; set; }
    private Vector3 aimPoint { get; set; }

    public ColliderCtl colliderCtl { get; set; }

    public float aimSpeed = 3f;
    public float aimLerpSpeed = 2f;

    /// <summary>
    /// Each time this timer reports canUse, Renew flips aimLerpState and restarts it, so homing
    /// alternates between a fixed rate and a random rate.
    /// </summary>
    public CDTimer aimTimer = new CDTimer(0.5f, null, true);

    /// <summary>
    /// float.MaxValue means no time limit; SetLifeTime turns this into a countdown in seconds.
    /// </summary>
    private float lifeTime = float.MaxValue;

    Vector3 lastPosition;
    Rigidbody rigidbody;
    BoxCollider collider;
    Vector3 shapeAdd;

    /// <summary>
    /// Movement during the last physics step, used only to pick the facing angle.
    /// </summary>
    Vector3 positionAdd;

    CharaCtl bindChara;
    //production
    public static ArrowCtl Create(string arwName, Vector3 position, EventInfo eventInfo,CharaCtl bindChara, bool useGravity) {
        ArrowCtl arwCtl = Game.Instantiate<ArrowCtl>(Game.AObj(arwName));
        GameHelp.SetAbsParent(arwCtl.transform, GameManager.objRoot);
        arwCtl.transform.position = position;
        arwCtl.bindChara = bindChara;

        // The collider box takes the size of the arrow's own BoxCollider, which Awake has cached.
        // For an active prefab, Awake runs inside Instantiate.
        arwCtl.colliderCtl = ColliderCtl.Create(Vector3.zero, arwCtl.collider.size, eventInfo, null, float.MaxValue, arwCtl.transform);
        arwCtl.colliderCtl.transform.localPosition = Vector3.zero;
        // With gravity off the body is kinematic, so only Renew moves it.
        arwCtl.rigidbody.isKinematic = !useGravity;

        // The handler reads onCollisionEvent at collision time, so that event can be assigned
        // after Create. The hit's invoke arguments are copied onto it before it is invoked.
        arwCtl.colliderCtl.onCollisionEventManager.AddEvent(new EventInfo(a => {
            if(arwCtl.onCollisionEvent != null) {
                arwCtl.onCollisionEvent.invokeObjList = a.invokeObjList;
                arwCtl.onCollisionEvent.Invoke();
            }
        }));
        return arwCtl;
    }

    void Awake() {
        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<BoxCollider>();
    }

    public void NewAim(Transform aimTrs,float aimSpeed = 3f,float aimLerpSpeed = 5f) {
        NewAim(aimTrs, Vector3.zero, aimSpeed, aimLerpSpeed);
    }
    public void NewAim(Collider ctl,float aimSpeed = 3f,float aimLerpSpeed = 5f) {
        // Stores the offset from the transform to the bounds centre, so homing aims at the
        // collider's middle instead of its pivot.
        NewAim(ctl.transform, ctl.bounds.center - ctl.transform.position, aimSpeed, aimLerpSpeed);
    }
    public void NewAim(Transform aimTrs,Vector3 shapeAdd, float aimSpeed = 3f, float aimLerpSpeed = 5f) {

        this.shapeAdd = shapeAdd;
        this.aimTrs = aimTrs;
        this.aimSpeed = aimSpeed;
        this.aimLerpSpeed = aimLerpSpeed;
        // The chase point starts at the arrow itself, so it drifts toward the target instead of
        // jumping there.
        aimPoint = transform.position;
        autoAim = true;
    }

    void Renew() {

        float delta = Game.RealFixedDeltaTime(true);

        // Reaching near ground height ends the arrow before any homing or rotation runs this step.
        if(transform.position.y <= 0.1f) {
            if(onEndEvent != null) {
                onEndEvent.Invoke(transform.position);
            }
            Destroy(gameObject);
            return;
        }

        if(autoAim && aimTrs != null) {
            aimTimer.Renew();
            if (aimTimer.canUse) {
                aimLerpState = !aimLerpState;
                aimTimer.Use();
            }

            float lerp = 0f;
            if (aimLerpState) {
                lerp = aimLerpSpeed;
            } else {
                // On alternate timer phases the chase point's rate is drawn at random between the
                // two speeds, which makes the path wobble.
                lerp = GameHelp.Random(aimLerpSpeed, aimSpeed);
            }

            // This is a two-stage chase: aimPoint follows the target, and the arrow follows
            // aimPoint. LerpUnclamped overshoots when rate times delta passes 1. For example,
            // aimSpeed 3 with a 0.02 s step closes 6% of the arrow's gap each step.
            aimPoint = Vector3.LerpUnclamped(aimPoint, aimTrs.position + shapeAdd, lerp * delta);
            transform.position = Vector3.LerpUnclamped(transform.position, aimPoint, aimSpeed * delta);
        }

        positionAdd = transform.position - lastPosition;
        if(positionAdd != Vector3.zero) {
            // Rotation is the world angle of the movement direction plus a 90 degree offset. When
            // the arrow did not move, it keeps its previous rotation.
            float angle = GameHelp.GetWolrdAngle(transform.position, transform.position + positionAdd.normalized, "Z", false) + 90f;
            transform.localEulerAngles = new Vector3(0f, 0f, angle);
        }

        lastPosition = transform.position;

        // After SetLifeTime the lifetime counts down. When it expires, the scene-object collision
        // event fires, then onEndEvent, then the object is destroyed.
        if (lifeTime != float.MaxValue) {
            if(lifeTime > 0f) {
                lifeTime -= delta;
            } else {
                if(colliderCtl.onCollisionSceneObjEvent != null) {
                    colliderCtl.onCollisionSceneObjEvent.Invoke(transform.position,colliderCtl);
                }

                if (onEndEvent != null) {
                    onEndEvent.Invoke(transform.position);
                }
                Destroy(gameObject);
            }
        }
    }

    void FixedUpdate() {
        Renew();
    }

    public void SetLifeTime(float lifeTime) {
        this.lifeTime = lifeTime;
    }
}
