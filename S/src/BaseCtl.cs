/*
 * Base for pointer-driven controls: each frame it reads touches or the left mouse button, records
 * the screen position, calls the overridable BtnDown, BtnStay and BtnUp hooks, then OnRenew.
 * Subclasses test whether that position hits the bound 2D or 3D collider through
 * ColliderOverlapPosition, using a camera and collider set by Bind or detected in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseCtl : MonoBehaviour {
    public enum CHECKTYPE {
        AutoCheck,
        Custom2D,
        Custom3D,
        None
    }

    protected Vector2 position;
    private Camera bindCamera;

    /// <summary>
    /// Defaults to AutoCheck, the first enum value; Awake only detects a collider when no Bind call
    /// has changed it by then.
    /// </summary>
    private CHECKTYPE checkType;
    private Collider collider3D;
    private Collider2D bindCollider2D;
    
    public void Bind(Camera camera, Collider2D collider2D) {
        this.bindCollider2D = collider2D;
        this.bindCamera = camera;
        checkType = CHECKTYPE.Custom2D;
    }

    public void Bind(Camera camera, Collider collider3D) {
        this.collider3D = collider3D;
        this.bindCamera = camera;
        checkType = CHECKTYPE.Custom3D;
    }

    public void Bind(Camera camera) {
        bindCamera = camera;
        checkType = CHECKTYPE.None;
    }

    //UNITY
    void Awake() {

        // OnAwake runs before detection, so a subclass can call Bind there to keep its own choice.
        OnAwake();

        if(checkType == CHECKTYPE.AutoCheck) {
            bindCollider2D = GetComponent<Collider2D>();
            // A Collider2D on the same object wins over a 3D Collider; with neither, hit tests
            // return false.
            if(bindCollider2D == null) {
                collider3D = GetComponent<Collider>();
                if(collider3D == null) {
                    checkType = CHECKTYPE.None;
                } else {
                    checkType = CHECKTYPE.Custom3D;
                }
            } else {
                checkType = CHECKTYPE.Custom2D;
            }
        }

        if(bindCamera == null) {
            bindCamera = GameManager.uiCamera;
        }
    }

    //UNITY
    void Update() {
        
        // Touch handling is used on iOS and Android, or anywhere while a touch is present; each
        // touch overwrites position in turn, so the last touch's position is what later reads see.
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ||
            Input.touchCount > 0) {
            int count = Input.touchCount;
            for(int i=0;i < count;i++) {
                var touch = Input.GetTouch(i);
                position = touch.position;
                if (touch.phase == TouchPhase.Began) {
                    // A Began touch gets BtnDown and then BtnStay in the same frame; Canceled
                    // touches trigger no hook.
                    BtnDown();
                }
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                    BtnStay();
                }
                if (touch.phase == TouchPhase.Ended) {
                    BtnUp();
                }
            }
        } else {
            // On the mouse press frame BtnStay fires before BtnDown, since GetMouseButton is
            // already true then.
            if (Input.GetMouseButton(0)) {
                position = Input.mousePosition;
                BtnStay();
            }
            if (Input.GetMouseButtonDown(0)) {
                position = Input.mousePosition;
                BtnDown();
            } else if (Input.GetMouseButtonUp(0)) {
                position = Input.mousePosition;
                BtnUp();
            }
        }

        OnRenew();
    }

    //UNITY
    void Start() {
        OnStart();
    }

    public bool ColliderOverlapPosition {
        get {
            if (checkType == CHECKTYPE.None) {
                return false;
            }
            if (checkType == CHECKTYPE.Custom2D) {
                Vector2 pos = bindCamera.ScreenToWorldPoint(position);
                return bindCollider2D.OverlapPoint(pos);
            }
            if(checkType == CHECKTYPE.Custom3D) {
                RaycastHit result = new RaycastHit();
                Ray ray = bindCamera.ScreenPointToRay(position);
                // Casts from the camera through position up to 100 units against this collider
                // only, then confirms the hit is on the same GameObject.
                if(collider3D.Raycast(ray,out result,100f)) {
                    if(result.collider.gameObject.GetInstanceID() == collider3D.gameObject.GetInstanceID()) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    //Override
    public virtual void OnAwake() { }
	public virtual void OnRenew() { }
	public virtual void OnStart() { }
	public virtual void BtnStay() { }
	public virtual void BtnDown() { }
	public virtual void BtnUp() { }
}
