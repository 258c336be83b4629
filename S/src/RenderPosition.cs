/*
 * Copies the transform's world position into a public field each frame, in the editor as well as
 * in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderPosition : MonoBehaviour {
    public Vector3 position;

    void Start() {
    }

    void Update() {
        position = transform.position;
    }
}
