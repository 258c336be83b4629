/*
 * Spawns a bullet that flies toward a target through AimMove at a random speed from 1 to 10, and
 * destroys it as soon as AimMove stops moving.
 */
using UnityEngine;

public class BullectCtl : MonoBehaviour {
    public Vector3 pos;
    AimMove aimMove;
	// Use this for initialization
	void Awake () {
        aimMove = GetComponent<AimMove>();
	}
	
	// Update is called once per frame
	void Update () {
       
        // Stopping, whether on arrival or for any other reason, is the bullet's only end of life.
        if (!aimMove.move)
            Destroy(gameObject);
    }

    public static BullectCtl Create(Vector3 pos,Vector3 aim)
    {
        var bullectCtl = Game.Instantiate<BullectCtl>(Game.CObj("Bullect"));
        GameManager.SetObjParent(bullectCtl,false);
        bullectCtl.transform.position = pos;
        bullectCtl.aimMove.Aim(aim, false, true);
        bullectCtl.aimMove.v = GameHelp.Random(1f,10f);
        return bullectCtl;
    }
}
