/*
 * Sets OrderHelp.order from the world position so that objects further toward negative z get a
 * higher order.
 */
using UnityEngine;

[RequireComponent(typeof(OrderHelp))]
[ExecuteInEditMode]
public class AutoOrder : MonoBehaviour
{
    public bool once;
    OrderHelp order;
    bool lockState;
    public bool addYOrder;
    public float addZPos;

    private void Awake()
    {
        order = GetComponent<OrderHelp>();
    }


    public void Update()
    {
        // Recomputes while unlocked, and always in the editor outside play mode so edits stay
        // sorted.
        if (!lockState || (Game.isEditor && !Game.isPlaying))
        {
            // Example: y 1, z 2 and addZPos 0.5 give (1 - 2 - 0.5) * 100 = -150 with addYOrder,
            // and -250 without it.
            if(addYOrder)
            order.order = (transform.position.y - transform.position.z - addZPos) * 100;
            else order.order = ( - transform.position.z - addZPos) * 100;
            if(once)
            lockState = true;
        }
        order.lockState = lockState;
    }

}
