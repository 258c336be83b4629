/*
 * Base for chests that are opened by hand. Picking one up plays its Open animation and swaps in
 * the sprites a subclass supplies through SetSpt. At the "open" point, Open builds the drop list,
 * which is recorded in valueTag and extended with any names already stored there. Each drop is
 * then spawned 0.2 seconds apart, and the chest plays its "Gone" animation and is destroyed. Drops
 * are created through a network-invoked method that builds the item, registers it under a network
 * ID and launches it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    public class TreasureChest : ItemBase
    {
        protected override void OnStart()
        {
            autoPickUp = false;
            tag += " TreasureChest";
        }

        protected virtual void SetSpt(ref string spt1, ref string spt2)
        {

        }

        protected virtual void Open(ItemCtl itemCtl, ref List<string> itemList)
        {

        }
        //拾起事件
        protected override bool OnPickUp(EventInfo eventInfo)
        {
            //播放开箱动画,生成
            ItemCtl itemCtl = eventInfo.GetParams<ItemCtl>(3);
            // The events queued below fire at matching tagged points of this clip: start, swapSpt,
            // open and sleep.
            itemCtl.aniPlayer.Play("Open", 0);
            string spt1 = "";
            string spt2 = "";
            // Both sprite names are filled before the closures below capture them.
            SetSpt(ref spt1, ref spt2);
            itemCtl.aniPlayer.AddEvent(new EventInfo(e =>
            {
                itemCtl.sprite.sprite = Game.Spt(spt1);
            }, "start"));
            itemCtl.aniPlayer.AddEvent(new EventInfo(e =>
            {
                itemCtl.sprite.sprite = Game.Spt(spt2);
            }, "swapSpt"));

            itemCtl.aniPlayer.AddEvent(new EventInfo(e =>
            {
                List<string> itemList = new List<string>();
                List<string> keepIChooseIt = new List<string>();
                // Names already in valueTag are dropped on top of the new roll and removed from
                // the equipment pool so they cannot be rolled again.
                if (itemCtl.valueTag != "")
                {
                    string[] itemMsges = itemCtl.valueTag.Split(' ');
                    keepIChooseIt.AddRange(itemMsges);
                }
                Open(itemCtl, ref itemList);
                // valueTag is rewritten to hold only the new roll, space-separated, so ["A","B"]
                // gives "A B"; the kept names are not written back.
                itemCtl.valueTag = "";
                for (int i = 0; i < itemList.Count; i++)
                {
                    itemCtl.valueTag += itemList[i];
                    if (i < itemList.Count - 1)
                        itemCtl.valueTag += " ";
                }

                if (keepIChooseIt.Count > 0)
                {
                    itemList.AddRange(keepIChooseIt);
                    foreach (string name in keepIChooseIt)
                        MapPanelCtl.equipPool.Remove(str => str == name);
                }

                Game.PlaySound("OpenTreasureChest", "wav", itemCtl.transform.position, 0.5f, 1);
                for (int i = 0; i < itemList.Count; i++)
                {
                    // Drop i is spawned after 0.2*i seconds, so three drops appear at 0, 0.2 and
                    // 0.4.
                    GameManager.AddTask(0.2f * i, new EventInfo(new GeneralEvent(_AddTask), "", itemCtl, itemList[i]));
                }
                // The closing step runs one slot after the last drop, at 0.2*(count+1); with three
                // drops that is 0.8.
                GameManager.AddTask(0.2f * (itemList.Count + 1),
                    new EventInfo(new GeneralEvent(_e =>
                    {
                        //设置宝箱的最终打开画面
                        itemCtl.aniPlayer.Play("Gone", 0);
                        itemCtl.aniPlayer.speed = 1;
                        // The final sprite comes from parameter 0 of the parent event.
                        string spt = _e.parent.GetParams<string>(0);
                        itemCtl.sprite.sprite = Game.Spt(spt);

                        //删除宝箱
                        itemCtl.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(__e =>
                        {
                            Destroy(__e.GetParams<ItemCtl>(0).gameObject);
                        }), "end", itemCtl));

                    }),
                    e, "")
                );
            }, "open", spt2));
            // Pausing at "sleep" holds the chest still until the closing task sets the speed back
            // to 1.
            itemCtl.aniPlayer.AddEvent(new EventInfo(e =>
            {
                itemCtl.aniPlayer.speed = 0;
            }, "sleep"));

            return false;
        }

        [NetEvent]
        public static void NetCreateItem(ArgsInfo args)
        {
            // Arguments are read in the order _AddTask sends them: time, spawn position, item
            // path, vector and network ID.
            float time = args.Next<float>();
            ItemCtl itemCtl = ItemCtl.Create(args.Next<Vector3>(), args.Next<string>());
            Vector3 v3 = args.Next<Vector3>();
            NetWorkIDManager.SetIDObject(args.Next<int>(), itemCtl);
            F.CreateF(itemCtl.transform, v3, time, false);
        }

        private void _AddTask(EventInfo e)
        {
            ItemCtl itemCtl = e.GetParams<ItemCtl>(0);
            string path = e.GetParams<string>(1);

            // A random horizontal direction scaled by 0.5 to 5, an upward part of 3 to 6, a z part
            // forced to zero or below, and a time of 0.5 to 0.85.
            Vector3 vec = GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(0.5f, 5);
            vec.y = GameHelp.Random(3, 6);
            vec.z = -Mathf.Abs(vec.z);
            float time = GameHelp.Random(0.5f, 0.85f);

            Invoke(
                new NetMethod(NetCreateItem),
                time, itemCtl.collider.bounds.center,
                path, vec, NetWorkIDManager.GetNewID
            );

        }
    }
}
