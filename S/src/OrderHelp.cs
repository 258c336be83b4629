/*
 * Sets a Renderer's sortingOrder to its own order plus the order of every OrderHelp up its parent
 * chain. This runs each frame, in edit mode too. lockState stops the updates at runtime and during
 * play, but not in the editor outside play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrderHelp : MonoBehaviour
{
    public bool lockState { get; set; }
    Renderer render;
    public float order;
    public OrderHelp parent;

    private void OnEnable()
    {
        render = GetComponent<Renderer>();
    }

    void Update()
    {
        if (lockState)
        {
            if(!Game.isEditor || Game.isPlaying)
            {
                return;
            }
        }
        // order is truncated to an integer and written back, so 2.7 becomes 2.
        order = (int)order;
        float addOrder = order;

        // Sums up the chain: own 2, parent 5 and grandparent 10 give 17.
        for(OrderHelp or = parent; or != null; or = or.parent)
        {
            addOrder += or.order;
        }


        if (render != null)
        {
            render.sortingOrder = (int)addOrder;
        }
    }

}
