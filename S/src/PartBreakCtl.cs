/*
 * Spawns a sprite fragment that spins at a random rate and then fades out and removes itself.
 * Create instantiates the prefab, assigns the sprite, parent and position, and picks a spin rate
 * between -360 and 360 degrees per second. While cdTimer is not yet usable, Update rotates the
 * piece. Once the timer allows it, Update lowers alpha until it reaches zero and then destroys the
 * object.
 */
using UnityEngine;

public class PartBreakCtl : MonoBehaviour {

    private static readonly float goneSpeed = 0.5f;

    public SpriteRenderer spriteRenderer { get; set; }
    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public float addAngle { get; set; }

    /// <summary>
    /// Gates the two phases: spinning while canUse is false, fading once it becomes true.
    /// </summary>
    CDTimer cdTimer = new CDTimer(1, null, true);
    void Update() {
        cdTimer.Renew();
        if (cdTimer.canUse) {
            if (spriteRenderer.color.a > 0) {
                // Alpha drops by goneSpeed per real second, so a fully opaque piece fades out in
                // about two seconds.
                spriteRenderer.color = GameHelp.SetAlpha(spriteRenderer.color, spriteRenderer.color.a - Game.RealDeltaTime() * goneSpeed);
            } else {
                Destroy(gameObject);
            }
        } else {
            transform.localEulerAngles += new Vector3(0, 0, addAngle) * Game.RealDeltaTime();
        }

        // Each branch scales addAngle by (1 - 0.5·dt), so the spin decays toward zero whatever its
        // sign; for example, 200 with dt 0.02 becomes 198.
        if(addAngle > 0) {
            addAngle -= addAngle * Game.RealDeltaTime() * .5f;
        } else {
            addAngle -= addAngle * Game.RealDeltaTime() * .5f;
        }
        
    }

    public static PartBreakCtl Create(Vector3 position, Sprite sprite) {
        PartBreakCtl ctl = Game.Instantiate<PartBreakCtl>(Game.SObj("PartBreak"));
        ctl.spriteRenderer.sprite = sprite;
        GameManager.SetObjParent(ctl);
        ctl.transform.position = position;
        ctl.addAngle = GameHelp.Random(-360, 360);
        return ctl;
    }
}
