/*
 * Picks random spawn points on the floor inside the box collider's world bounds.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BuildRangeCtl : MonoBehaviour
{
    public BoxCollider collider { get; set; }

    private void Awake()
    {
        collider = GetComponent<BoxCollider>();
    }

    public Vector3 RanPointInArea()
    {
        Bounds bd = collider.bounds;
        // Each offset is a random value within ±size scaled by 0.5, so size x 4 gives x within ±2
        // of the centre; y is fixed at 0.05.
        Vector3 pos = bd.center 
            + new Vector3(GameHelp.Random(-bd.size.x, bd.size.x) * 0.5f, 0, GameHelp.Random(-bd.size.z, bd.size.z) * 0.5f);
        pos.y = 0.05f;
        return pos;
    }
}
