/*
 * Manages the level scene through networked events. Create sends NetCreate with the scene name and
 * a timestamp seed, which is used as the scene's network ID. NetCreate instantiates the scene
 * prefab, registers it, records it in lastSceneCtl and places a decoration. SwapNewScene rebuilds
 * the scene only when the name differs; otherwise it only redecorates. CreateSceneObj sends a seed
 * and a count. The receiver then reseeds GameHelp.ran, picks build areas from a pool and sends one
 * NetSceneObjCreate per area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using S.Net;

public class SceneCtl : NetWorkBehavior {

    /// <summary>
    /// The most recently created scene; SwapNewScene and CreateDecorate read it.
    /// </summary>
    public static SceneCtl lastSceneCtl = null;

    public BuildRangeCtl portalPos { get; set; }

    public BuildRangeCtl charaBuild { get; set; }

    public BuildRangeCtl enemyBuild { get; set; }

    protected override void Awake() {

        base.Awake();
        // Static, so only the first SceneCtl fills it with the entries 1, 2 and 3; the chosen
        // value is appended to the decoration prefab path.
        if (decoratePool == null) {
            decoratePool = new ObjectPool<int>();
            decoratePool.Add(1, 1);
            decoratePool.Add(2, 1);
            decoratePool.Add(3, 1);
        }

        // Requires children named PortalPos, CharaBuild, EnemyBuild and ObjBuildRoot; a missing
        // one leaves Find returning null and the GetComponent call throws.
        portalPos = transform.Find("PortalPos").GetComponent<BuildRangeCtl>();
        charaBuild = transform.Find("CharaBuild").GetComponent<BuildRangeCtl>();

        enemyBuild = transform.Find("EnemyBuild").GetComponent<BuildRangeCtl>();

        objBuildList.AddRange(transform.Find("ObjBuildRoot").GetComponentsInChildren<BuildRangeCtl>());
        // The pool is built over every BuildRangeCtl under ObjBuildRoot, keyed by their "weight"
        // member.
        ctlPool = new ObjectPool<BuildRangeCtl>(objBuildList, "weight");
    }

    /// <summary>
    /// This field hides the inherited Object.name, so ctl.name in NetCreate and the comparison in
    /// SwapNewScene use this field, not the GameObject's name.
    /// </summary>
    string name;

    ObjectPool<BuildRangeCtl> ctlPool;

    static ObjectPool<int> decoratePool;
    List<BuildRangeCtl> objBuildList = new List<BuildRangeCtl>();

    /// <summary>
    /// 场景机关生成
    /// </summary>
    public void CreateSceneObj(int count) {
        Invoke(NetSceneObjCtlCreate, SocketHelp.GetTimeStampToSeed(), count);
    }

    [NetEvent]
    void NetSceneObjCtlCreate(ArgsInfo info) {
        // Arguments are read in the order they were sent: seed first, then count.
        int seed = info.Next<int>();
        int count = info.Next<int>();

        // Reseeding with the transmitted seed makes later draws from GameHelp.ran follow from that
        // seed.
        GameHelp.ran = new System.Random(seed);

        // The callback runs for each picked area, reads the area from invoke parameter 0, and
        // sends a random point in it plus two fresh IDs.
        ctlPool.GetRandom(count, new EventInfo(new GeneralEvent((e) => {
            BuildRangeCtl b = e.GetInvokeParams<BuildRangeCtl>(0);
            Invoke(NetSceneObjCreate, b.RanPointInArea(), NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID);
        })));
    }

    [NetEvent]
    void NetSceneObjCreate(ArgsInfo info) {
        Vector3 pos = info.Next<Vector3>();
        int objID = info.Next<int>();
        int breakID = info.Next<int>();

        // Every scene object created here is the "Crock" prefab.
        SceneObjCtl ctl = SceneObjCtl.Create("Crock", pos);

        // The object ID and the breakable-part ID are registered in the same order they were sent.
        NetWorkIDManager.SetIDObject(objID, ctl);
        NetWorkIDManager.SetIDObject(breakID, ctl.destructibleCtl);



        // The object is listed under the pending map node when one exists.
        if (MapNodeCtl.preMapNode != null) {
            MapNodeCtl.preMapNode.allObjList.Add(ctl.gameObject);
        }

    }



    /// <summary>
    /// 场景创建
    /// </summary>
    [NetEvent]
    private static void NetCreate(ArgsInfo info) {
        string sceneName = info.Next<string>();
        int sceneID = info.Next<int>();

        SceneCtl ctl = Game.Instantiate<SceneCtl>(Game.SceneObj("Scene/" + sceneName));
        GameManager.SetObjParent(ctl);
        NetWorkIDManager.SetIDObject(sceneID, ctl);

        ctl.name = sceneName;
        lastSceneCtl = ctl;

        CreateDecorate(sceneName);
    }

    public static void Create(string sceneName) {
        // The timestamp seed doubles as the new scene's network ID.
        NetWorkBehavior.InvokeNetMethod(NetCreate, sceneName, SocketHelp.GetTimeStampToSeed());
    }

    /// <summary>
    /// 有关场景的判定
    /// </summary>
    public static void SwapNewScene(string sceneName) {
        bool newScene = false;
        // For example, with no scene yet, or a current scene "A" and a request for "B", a new
        // scene is built; a repeat request for "A" only redecorates.
        if (lastSceneCtl == null || lastSceneCtl.name != sceneName) {
            newScene = true;
            //转换天空盒
            GameManager.instance.cameraLockCtl.SwapSkyBox(sceneName);

            //判定场景移除
            if (lastSceneCtl != null) {
                // The old scene is destroyed before the new one is requested; lastSceneCtl is
                // replaced only when NetCreate runs.
                GameObject.Destroy(lastSceneCtl.gameObject);
            }
        }

        //创建场景
        if (newScene) {
            Create(sceneName);

        } else {
            CreateDecorate(sceneName);
        }
    }

    /// <summary>
    /// Decoration used when no pending map node exists; it is destroyed on the next CreateDecorate.
    /// </summary>
    static SceneObjCtl startSceneDecorateCtl;

    public static void CreateDecorate(string sceneName) {

        if (MapNodeCtl.lastMapNode != null && MapNodeCtl.lastMapNode.sceneDecorateCtl != null) {
            // The previous node's decoration is deactivated, not destroyed, so it can be shown
            // again later.
            MapNodeCtl.lastMapNode.sceneDecorateCtl.gameObject.SetActive(false);
        }

        if(startSceneDecorateCtl != null) {
            GameObject.Destroy(startSceneDecorateCtl.gameObject);
        }
        if (lastSceneCtl != null) {
            if (MapNodeCtl.preMapNode != null) {
                //判定预装饰对象是否为空
                if (MapNodeCtl.preMapNode.sceneDecorateCtl == null) {
                    // Scene "X" with pool value 2 loads "Decorate/XDecorate2"; the result is
                    // cached on the node so later visits reuse it.
                    MapNodeCtl.preMapNode.sceneDecorateCtl = SceneObjCtl.Create("Decorate/" + sceneName + "Decorate" + decoratePool.GetRandom(true, true).obj);
                    //装饰物体用原始坐标系,不需更改方向位置
                    GameHelp.SetAbsParent(MapNodeCtl.preMapNode.sceneDecorateCtl.transform, lastSceneCtl.transform);
                } else {
                    MapNodeCtl.preMapNode.sceneDecorateCtl.gameObject.SetActive(true);
                }
            } else {
                startSceneDecorateCtl = SceneObjCtl.Create("Decorate/" + sceneName + "Decorate" + decoratePool.GetRandom(true, true).obj);
                GameHelp.SetAbsParent(startSceneDecorateCtl.transform, lastSceneCtl.transform);

            }

        }

    }
}
