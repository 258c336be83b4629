/*
 * Runs in the editor, copying its own position and rotation onto link every frame; Start disables
 * it in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IndicatorBindCtl : MonoBehaviour
{
    public Transform link;

    void Start()
    {
        if (Game.isPlaying)
            enabled = false;
    }

    void Update()
    {
        if(link != null)
        {
            link.transform.position = transform.position;
            link.transform.rotation = transform.rotation;
        }
    }
}
