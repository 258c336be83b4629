/*
 * Runs an altar that charges 80 HP per use and may pay out with a treasure chest. OnBind keeps the
 * ItemCtl and puts an empty progress bar over its collider. OnPickUp checks the picker's HP and
 * either shows a tip or calls UseAniPlay. UseAniPlay plays the "Sacrifice" animation and hooks
 * timed particle bursts onto it. The callback it is given runs only after the last burst, and that
 * callback is where HP is taken, count advances and the altar may be removed. OnPickUp always
 * returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace S.Item
{
    public class Altar : ItemBase
    {
        /// <summary>
        /// Number of uses that guarantees the senior chest. It is also the bar's denominator: after
        /// 2 uses the rate is 2/3 ≈ 0.67.
        /// </summary>
        private int maxCount = 3;
        protected ValueBarCtl barCtl;
        private ItemCtl itemCtl;
        private int count = 0;

        protected override void OnStart()
        {
            tag += " Altar";
        }

        protected override void OnBind(ItemCtl itemCtl)
        {
            this.itemCtl = itemCtl;
            // The bar starts at rate 0 and is updated once, so it shows empty before the first
            // use.
            barCtl = ValueBarCtl.Create("HpBar");
            barCtl.bindCtl.bind = itemCtl.collider;
            barCtl.alpha = 1;
            barCtl.rate = 0;
            barCtl.Update();
        }

        /// <summary>
        /// Hooks three animation events. "end" clears the special status. "effect" spawns the
        /// aggregate effect and slows playback to 0.65. "effect2" slows playback to 0.05 and
        /// schedules five tasks at 0, 0.05, 0.1, 0.15 and 0.2. Only the fifth task (i == 4) gets
        /// end = true, and that task invokes eventInfo and restores speedRate to 1. So the caller's
        /// effect happens after the last particle burst, not when this method returns.
        /// </summary>
        protected void UseAniPlay(CharaCtl charaCtl, EventInfo eventInfo)
        {
            charaCtl.aniPlayer.Play("Sacrifice");
            charaCtl.specialStatus = CharaCtl.SpecialStatus.Special;
            charaCtl.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((e) =>
            {
                charaCtl.specialStatus = CharaCtl.SpecialStatus.None;
            }), "end"));
            charaCtl.aimMove.move = false;
            charaCtl.aniPlayer.speed = 1;
            charaCtl.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((e) =>
            {
                EffectCtl.Create(charaCtl.indicatorTrs, Vector3.zero, "ParSys/BleedyAggregate").OrderBind(charaCtl.order);
                charaCtl.aniPlayer.speedRate = 0.65f;
            }), "effect"));
            charaCtl.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((e) =>
            {
                charaCtl.aniPlayer.speedRate = 0.05f;
                for (int i = 0; i < 5; i++)
                {
                    GameManager.AddTask(0.05f * i, new EventInfo(new GeneralEvent((__e) =>
                    {
                        bool end = __e.GetParams<bool>(0);
                        // The upper bound GameHelp.Random(1, 3) is evaluated again on every loop
                        // check, so the number of particles per burst is not fixed in advance.
                        for (int j = 0; j < GameHelp.Random(1, 3); j++)
                        {
                            var par = EffectCtl.Create(charaCtl.indicatorTrs.position + new Vector3(0, 0, -0.1f), "ParSys/BleedyPoint");
                            par.transform.localScale *= GameHelp.Random(0.25f, 1f);
                            var move = par.gameObject.AddComponent<AimMove>();
                            move.Aim(itemCtl.collider.bounds.center);
                            // Each particle flies to the altar collider's centre. It destroys its
                            // own object when its AimMove raises "end", receiving the EffectCtl as
                            // parameter 0.
                            move.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                            {
                                UnityEngine.Object.Destroy(_e.GetParams<EffectCtl>(0).gameObject);
                            }), "end", par));
                            F.CreateNewF(par.transform, GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(3f, 10f), GameHelp.Random(0.5f, 0.7f), false);
                        }
                        if (end)
                        {
                            eventInfo.Invoke();
                            charaCtl.aniPlayer.speedRate = 1;
                        }
                    }), "", i == 4), true);
                }
            }), "effect2"));
        }

        protected override bool OnPickUp(EventInfo eventInfo)
        {
            eventInfo.GetParams<ItemCtl>(3);
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            // The check is strictly greater, so a character with exactly 80 HP is refused and gets
            // the tip instead.
            if (charaCtl.info.hp > 80)
            {
                UseAniPlay(charaCtl, new EventInfo(new GeneralEvent((e) =>
                {
                    charaCtl.info.hp -= 80;
                    SpriteNumCtl.Create(charaCtl.indicatorTrs.position, "-80", "Bleedy");
                    count++;
                    bool remove = false;
                    // On the third use the senior chest (200) always appears. Before that, each
                    // use has a 0.334 chance of a low chest: 120 on the second use, 80 on the
                    // first. Any chest ends the altar.
                    if (count >= maxCount)
                    {
                        MapNodeCtl.preMapNode.CreateTreasure("SeniorTreasureChest", 200);
                        remove = true;
                    }
                    else if (GameHelp.RanRate(0.334f))
                    {
                        if (count == 2)
                        {
                            MapNodeCtl.preMapNode.CreateTreasure("LowTreasureChest", 120);
                        }
                        else
                        {
                            MapNodeCtl.preMapNode.CreateTreasure("LowTreasureChest", 80);
                        }
                        remove = true;
                    }
                    if (remove)
                    {
                        // The altar is taken out of the shared item list before its object and its
                        // bar are destroyed.
                        ItemCtl.itemList.Remove(itemCtl);
                        UnityEngine.Object.Destroy(itemCtl.gameObject);
                        UnityEngine.Object.Destroy(barCtl.gameObject);
                    }
                    // Runs after a possible removal as well. Example: count 1 of 3 gives 0.33.
                    barCtl.rate = (float)count / maxCount;
                })));
            }
            else
            {
                if (charaCtl.lastMsgFrameCtl != null)
                {
                    // The previous message frame is destroyed so this character shows only one tip
                    // at a time.
                    UnityEngine.Object.Destroy(charaCtl.lastMsgFrameCtl.gameObject);
                }
                charaCtl.lastMsgFrameCtl = MsgFrameCtl.Create(charaCtl.shapeCollider, GameManager.GetTips("Hypovolemia"), true);
                charaCtl.lastMsgFrameCtl.GoneByTime(2, 1);
            }
            return false;
        }
    }
}
