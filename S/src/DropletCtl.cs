/*
 * A falling fluid drop that becomes a puddle. Create instantiates the named droplet under objRoot
 * at twice the absolute size, and stores the fluid name, trigger event and optional lifetime. On
 * contact with an object tagged SceneObj, the drop creates a FluidTriggerCtl just above the first
 * contact point, sized by its own x scale, and then destroys itself.
 */
using UnityEngine;

public class DropletCtl : MonoBehaviour
{
    float lifeTime;

    public string fluidName
    {
        get;
        set;
    }

    public EventInfo triggerEvent
    {
        get;
        set;
    }

    void OnCollisionStay(Collision collisionInfo)
    {
        if(collisionInfo.transform.tag.Equals("SceneObj"))
        {
            FluidTriggerCtl _ctl = FluidTriggerCtl.Create(fluidName, collisionInfo.contacts[0].point + new Vector3(0.0f, 0.1f, 0.0f), transform.localScale.x, triggerEvent);
            // -1 means no lifetime was given, so the puddle keeps its prefab value.
            if (lifeTime != -1)
                _ctl.lifeTime = lifeTime;
            Destroy(gameObject);
        }
    }

    public static DropletCtl Create(string fluidName, Vector3 position, float size, EventInfo triggerEvent, float lifeTime = -1)
    {
        DropletCtl _dropletCtl = Game.Instantiate<DropletCtl>(Game.EObj("Fluid/" + fluidName + "Droplet"));

        _dropletCtl.fluidName = fluidName;
        GameHelp.SetAbsParent(_dropletCtl.transform, GameManager.objRoot);
        _dropletCtl.transform.position = position;
        size = Mathf.Abs(size);
        // For example, a size of -0.5 gives a scale of 1, and so a puddle of size 1.
        _dropletCtl.transform.localScale = Vector3.one * size * 2.0f;
        _dropletCtl.triggerEvent = triggerEvent;
        _dropletCtl.transform.localEulerAngles = Vector3.zero;
        _dropletCtl.lifeTime = lifeTime;

        return _dropletCtl;
    }
}
