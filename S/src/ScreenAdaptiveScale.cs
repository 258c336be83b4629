/*
 * Fits the bound camera to the ratio between the design size and the actual screen aspect.
 * ScreenExpand moves the camera's local z to viewZ times max(1, design/actual). Wolrd widens the
 * field of view when the screen is narrower than the design. Renew runs in Awake and, in the
 * editor outside play mode, every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAdaptiveScale : MonoBehaviour {

    public Camera bindCamera;
    public ScaleType scaleType = ScaleType.ScreenExpand;

    public float viewRate;

    public float viewZ;

    public float contentWidth = Screen.width;
    public float contentHeight = Screen.height;

    void Awake() {
        Renew();
    }

    void Start() {

    }

    void Renew() {
        if (bindCamera == null) {
            return;
        }

        float orginalScale = (contentWidth / contentHeight);
        float realScale = ((float)Screen.width / Screen.height);

        // 0/0 from a zero-sized screen gives NaN, and Renew then leaves the camera untouched.
        if (float.IsNaN(realScale)) {
            return;
        }

        if (scaleType == ScaleType.ScreenExpand) {
            if (float.IsNaN(realScale)) {
                return;
            }
            // With a 1920×1080 design (1.778) on a 4:3 screen (1.333), rate is 1.333 and z becomes
            // viewZ × 1.333; wider screens clamp to 1.
            float rate = orginalScale / realScale;
            if (float.IsNaN(rate)) {
                return;
            }

            if (rate < 1) {
                rate = 1;
            }
            bindCamera.transform.SetLocalPositionZ(viewZ * rate);
        } else if (scaleType == ScaleType.Wolrd) {
            // The same 4:3 case gives hs = -0.25, so the field of view becomes viewRate × 1.25 ×
            // cameraViewRate; wider screens clamp hs to 0.
            float hs = (realScale / orginalScale) - 1;
            if (hs > 0) {
                hs = 0;
            }

            bindCamera.fieldOfView = (viewRate - viewRate * hs) * GameManager.cameraViewRate;
            
        }
    }

    void Update() {
        if (Application.isEditor && !Application.isPlaying) {
            Renew();
        }
    }

    public enum ScaleType {
        ScreenExpand,
        Wolrd
    }
}
