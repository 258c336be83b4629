/*
 * Moves its camera toward the average position of the bound transforms plus the offset pos,
 * layering a decaying shake and a timed orthographic zoom on top. Zoom and Shock only set state;
 * FixedUpdate applies both and then, every aimTime seconds, steers the AimMove component toward
 * the target. Update prunes destroyed binds, and in the editor outside play mode copies the
 * current local position into pos.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CameraLockCtl : MonoScriptBase {
    Camera camera;

    public Vector3 pos;

    public Transform bind;
    public float speed = 1f;
    public float aimTime = 0.1f;
    private float aimTimer = 0f;

    //限制
    public Vector3 limitStart;
    public Vector3 limitEnd;

    //缩放
    float cameraViewSize = 4.33f;
    float zoomTimer;//导致进入zoom状态的时间点
    float zoomSpeed = 1f;
    int zoomState;//1为前往指定zoomRate点 -1为回到1的状态
    float aimZoomRate;

    //震动
    bool shockState;
    Vector3 shock;
    float shockRevSpeed;

    //响应的对象
    [System.NonSerialized]
    public List<Transform> bindList = new List<Transform>();

    public void AddBind(Transform bind) {
        bindList.Add(bind);
    }

    public AimMove aimMove {
        get {
            return Get<AimMove>(string.Empty);
        }
    }

    public Skybox skyBox {
        get;
        set;
    }

    //缩放率传入的值为想要的快门缩小/放大倍率
    private float zoomRate {
        get {
            return cameraViewSize / camera.orthographicSize;
        }
        set {
            camera.orthographicSize = cameraViewSize / value; ;
        }
    }

    public void Zoom(float rate,float timer,float zoomSpeed = 1f) {
        this.zoomSpeed = zoomSpeed;
        aimZoomRate = rate;
        zoomTimer = timer;
        zoomState = 1;
    }

    public void Shock(Vector3 shock,float shockRevSpeed = 0.8f) {
        shockState = true;
        this.shock = shock;
        this.shockRevSpeed = shockRevSpeed;
    }

    /// <summary>
    /// Each step adds shock to the camera position, then scales it by shockRevSpeed and flips its
    /// sign, so (0.1,0,0) at 0.8 gives +0.1, -0.08, +0.064 and so on until the magnitude falls
    /// below 0.01, after eleven steps.
    /// </summary>
    private void RenewShock() {

        if (shockState) {
            camera.transform.position += shock;
            shock = shock * shockRevSpeed;
            shock *= -1f;

            if (shock.magnitude < 0.01f) {
                shock = Vector3.zero;
                shockState = false;
            }
        }
    }

    private void RenewZoom() {
        float speed = Time.deltaTime * zoomSpeed;

        // State 1 eases toward aimZoomRate and, once within 0.01, holds for zoomTimer seconds;
        // state -1 then eases back to 1, and state 0 leaves the size alone.
        if (zoomState == 1) {
            if (GameHelp.InRange(zoomRate - aimZoomRate,0.01f)) {
                if(zoomTimer <= 0f) {
                    zoomRate = aimZoomRate;
                    zoomState = -1;
                } else {
                    zoomTimer -= Time.deltaTime;
                }
            } else {
                zoomRate = Mathf.LerpUnclamped(zoomRate, aimZoomRate, speed);
            }
        } else if (zoomState == -1) {
            zoomRate = Mathf.LerpUnclamped(zoomRate, 1f, speed);
            
            if (GameHelp.InRange(zoomRate - 1f,0.01f)) {
                zoomRate = 1f;
                zoomState = 0;
            }
        }
    }

    void Awake() {
        this.camera = GetComponent<Camera>();
        skyBox = GetComponent<Skybox>();
    }

    public void SwapSkyBox(string name) {
        skyBox.material = Game.Mat(name);
    }

    void Update() {
        if (Game.isEditorAndNoPlaying) {
            pos = transform.localPosition;
        }

        //自动删除空节点
        for(int i=0;i<bindList.Count;i++) {
            if (bindList[i] == null) {
                bindList.RemoveAt(i);
                i--;
            }
        }
    }
    
    void FixedUpdate() {
        RenewShock();
        RenewZoom();

        Vector3 totalPos = Vector3.zero;
        
        for(int i=0;i<bindList.Count;i++) {
            if (bindList[i] != null) {
                totalPos += bindList[i].position;
            }
        }

        if (bindList.Count > 0) {
            totalPos = totalPos / bindList.Count;
        }

        // With no binds, or an average exactly at the origin, the camera is not steered.
        if(totalPos != Vector3.zero) {
            if(aimTimer > aimTime) {
                aimTimer = 0f;

                Vector3 normalPos = totalPos - transform.position + pos;
                Vector3 renewPos = totalPos + pos;

                // Speed scales with the distance still to cover, so the camera slows as it closes
                // in.
                aimMove.v = (renewPos - transform.localPosition).magnitude * speed;
                aimMove.FastAim(renewPos + shock, true, true);
            } else {
                aimTimer += Time.deltaTime;
            }
        }
    }
}
