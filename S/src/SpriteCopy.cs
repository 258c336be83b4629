/*
 * Mirrors another SpriteRenderer's sprite onto this object's renderer every frame, in edit mode
 * too. It does nothing while bind is unset and copies only the sprite.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteCopy : MonoBehaviour {

    SpriteRenderer spriteRender;

    public SpriteRenderer bind;

    void Awake() {
        spriteRender = GetComponent<SpriteRenderer>();
    }

    void Update() {
        if(bind != null) {
            spriteRender.sprite = bind.sprite;
        }
    }
}
