/*
 * Parallax offset. Each frame, the object is placed at its stored origin plus the parent's world x
 * and y scaled by rate, and z stays at the origin's value. The origin is captured only in the
 * editor outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProspectCtl : MonoBehaviour {

    [Range(.1f, 1)]
    public float rate;

    public Vector3 orgPosition;

    void Awake() {
        if (Game.isEditor && !Game.isPlaying) {
            orgPosition = transform.position;
        }
    }

    void Update() {
        if (transform.parent != null) {
            Vector3 mv = orgPosition;
            // With rate 0.5, a parent at x = 10 shifts this object 5 units from its origin.
            mv.x = orgPosition.x + transform.parent.transform.position.x * rate;
            mv.y = orgPosition.y + transform.parent.transform.position.y * rate;
            transform.position = mv;
        }
    }
}
