/*
 * Spawns this map node's boss through a network call and handles clicks on the node. CreateBoss
 * swaps the scene, then sends NetCreateBoss a time seed and three fresh IDs. Each peer that runs
 * the call reseeds the shared generator and reads those arguments in order, so they pick the same
 * boss and spawn position and register the boss under the same IDs. A click selects the node's
 * group, and a second click on the same node calls MapPanelCtl.Chose.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public partial class MapNodeCtl : NetWorkBehavior, IPointerClickHandler
{
    [NetEvent]
    public void NetCreateBoss(ArgsInfo args)
    {
        // Arguments are read in the order CreateBoss sends them: the seed first, then the IDs for
        // the character, its AI and its aim movement.
        GameHelp.SetRanSeed(args.Next<int>());
        ObjectPool<string> pool = new ObjectPool<string>();
        if (MapPanelCtl.floor == 1)
        {
            pool.Add("SkeletonGeneral", 1);
        }
        else if(MapPanelCtl.floor == 2)
        {
            pool.Add("IceGolem", 1);
        }
        else
        {
            pool.Add("SkeletonGeneral", 1);
        }

        GameManager.AddTask(0.5f,new EventInfo(e =>
        {
            Vector3 pos = GameHelp.GetFullAngleNormalizedV3();
            pos.y = 0;
            pos *= GameHelp.Random(3, 7);
            var chara = BattlePanelCtl.lastBattlePanel.team2
                .CreateChara(pos,pool.GetRandom(false, true).obj,true,"Enemy_Boss",3);
            NetWorkIDManager.SetIDObject(args.Next<int>(), chara);
            chara.ai.netID = chara.ai.netWorkID = args.Next<int>();
            NetWorkIDManager.SetIDObject(chara.ai.netID, chara.ai.constructorObj);
            NetWorkIDManager.SetIDObject(args.Next<int>(), chara.aimMove);
            // Max hp rises by half the base per floor: floor 1 gives 1.5 times, floor 2 twice.
            chara.info.hp = chara.info.maxHp = chara.info.hp * (1 + MapPanelCtl.floor * 0.5f);
            wasTrigger = true;

            var cir = EffectCtl.Create(chara.transform, Vector3.zero, "ParSys/SummonMagicCircle2");
            cir.transform.localScale = Vector3.one * chara.shapeCollider.transform.localScale.x * 1.6f;
            // Keeps the circle's scaled width on x and z but flattens y to 1.
            cir.transform.localScale = new Vector3(cir.transform.localScale.x, 1, cir.transform.localScale.x);
            cir.OrderBind(chara.order);
            wasCreateChara = true;
            CreateCharaClearEvent();
        }), true);
    }
    public void CreateBoss()
    {
        SwapScene(new EventInfo(e =>
        {
            Invoke(new NetMethod(NetCreateBoss),
                GameHelp.timeRanSeed,
                NetWorkIDManager.GetNewID,
                NetWorkIDManager.GetNewID,
                NetWorkIDManager.GetNewID
                );
        }));
    }
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        MapPanelCtl.lastMapPanelCtl.SwapGroup(group);
        // The first click only records the node in its group; a second click on the same node
        // confirms it.
        if (group.preIndex == index)
        {
            MapPanelCtl.Chose();
        }
        else
        {
            group.preIndex = index;
        }
    }
}
