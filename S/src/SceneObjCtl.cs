/*
 * Scene object that links itself, on Awake, to a DestructibleCtl found in its children, with
 * factories that instantiate it from an "Object/" path through Game.SceneObj.
 */
using UnityEngine;

public class SceneObjCtl : NetWorkBehavior
{
    public DestructibleCtl destructibleCtl { get; set; }

    protected override void Awake()
    {
        base.Awake();
        destructibleCtl = GetComponentInChildren<DestructibleCtl>();
        if (destructibleCtl != null)
        {
            destructibleCtl.sceneObjCtl = this;
        }
    }

    public static SceneObjCtl Create(string objName, Vector3 position)
    {

        GameObject go = Game.SceneObj("Object/" + objName);
        SceneObjCtl objCtl = Game.Instantiate<SceneObjCtl>(go);
        // Only this overload parents and positions the new object; the other returns it as
        // instantiated.
        GameManager.SetObjParent(objCtl, false);
        objCtl.transform.position = position;
        return objCtl;
    }

    public static SceneObjCtl Create(string objName)
    {
        GameObject go = Game.SceneObj("Object/" + objName);
        return Game.Instantiate<SceneObjCtl>(go);
    }
}
