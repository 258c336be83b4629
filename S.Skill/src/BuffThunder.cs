/*
 * Lightning status. While it lasts, randomly timed bursts of small lightning sprites play around
 * the character. Each hit with positive attack chains to nearby living characters. Each chain
 * deals extra damage and spawns more sprites on its target when its own animation ends.
 */
using System;
using System.Linq;
using UnityEngine;
using static EffectCtl;
using static F;
using static GameHelp;

namespace S.Skill
{
    public class BuffThunder : BuffBase
    {
        CDTimer cdTimer = new CDTimer(0.3f, null, true);
        protected override void OnStart()
        {

        }

        protected override void OnEnd()
        {

        }

        public void CreateThunderEffect(float sizeRate = 1f, bool mid = false, CharaCtl bind = null)
        {
            // Returns early when the buff or its buffCtl is gone, since chain callbacks can call
            // this after a delay.
            if (this == null || buffCtl == null) return;
            if(bind == null) bind = chara;
            float animationSpeed = Random(1f, 4f);
            Vector3 zone = bind.shapeCollider.bounds.size * 0.75f;
            // With mid set, the random offset is zero, so the sprite sits exactly at the collider
            // center.
            if (mid) zone = Vector3.zero;
            Vector3 Pos = bind.shapeCollider.bounds.center + new Vector3(Random(-zone.x, zone.x), Random(-zone.y, zone.y), Random(-zone.x, zone.x)) * 0.5f;
            if (Pos.y <= 0) Pos = SetY(Pos, bind.shapeCollider.bounds.center.y);
            var thunderEffectObj = EffectCtl.Create(buffCtl.transform, Vector3.zero, Random() ? "ThunderEffect1" : "ThunderEffect2");
            thunderEffectObj.transform.position = Pos;
            thunderEffectObj.transform.localEulerAngles = new Vector3(0f, 0f, Random(0f, 360f));
            // Dividing the length by a factor of 1 to 4 makes the animation play up to four times
            // faster.
            thunderEffectObj.sptAniCtl.length /= animationSpeed;
            thunderEffectObj.transform.localScale = Vector3.one * Random(1f,4f) * bind.shapeCollider.bounds.size.x* sizeRate;
            thunderEffectObj.OrderBind(bind.order);
        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            var Pos = eventInfo.GetParams<Vector3>(0);
            var atk = eventInfo.GetParams<float>(2);
            var effect = eventInfo.GetParams<bool>(3);
            if(atk > 0)
            {
                bool find = false;
                var x = 0;
                for (int i = 0; i < chara.teamManagerCtl.charaList.Count; i++)
                {
                    var aimCharaCtl = chara.teamManagerCtl.charaList[i];
                    if (aimCharaCtl == null) continue;
                    // res is the vector from the candidate to the hit position; its length serves
                    // both as the 3-unit range test and as the chain sprite's stretch.
                    var res = Pos - aimCharaCtl.transform.position;
                    if(res.magnitude < 3)
                    {
                        if (aimCharaCtl.isLiving)
                        {
                            // Every living character in range counts toward the cap, including the
                            // buffed one and excluded targets, so at level 1 the loop stops after
                            // the second counted character.
                            x++;
                            if(x > buffCtl.level + 1)
                            {
                                break;
                            }

                            // The buffed character, static objects and characters tagged Trap are
                            // counted but get no chain.
                            if (chara != aimCharaCtl && !aimCharaCtl.staticObj && !aimCharaCtl.charaTag.Contains("Trap"))
                            {
                                find = true;
                                var chainEffectCtl = EffectCtl.Create(GameManager.objRoot, Vector3.zero, "ThunderEffect3");
                                chainEffectCtl.transform.position = Pos;
                                chainEffectCtl.transform.LookAt(aimCharaCtl.transform);
                                chainEffectCtl.transform.Rotate(Vector3.up, -90);
                                chainEffectCtl.sptAniCtl.onEndEvent = new EventInfo(delegate (EventInfo e)
                                {

                                    // Damage uses the attack captured at hit time: atk 40 at level
                                    // 3 deals 40 * 3 / 10 = 12, along with level sprites centered
                                    // on the target.
                                    if (aimCharaCtl != null)
                                    {
                                        for (int g = 0; g < buffCtl.level * 1f; g++)
                                        {
                                            CreateThunderEffect(1.2f, true, aimCharaCtl);
                                        }
                                        var dmgnum = atk * (buffCtl.level / 10f);
                                        aimCharaCtl.info.hp -= dmgnum;
                                        aimCharaCtl.CreateDamageNumCtl(aimCharaCtl.shapeCollider.bounds.center, dmgnum, 1f, "Thunder");
                                    }

                                });
                                chainEffectCtl.transform.localScale = new Vector3(res.magnitude * 2.6f, 1.5f, 1.5f);
                                chainEffectCtl.OrderBind(chara.order);
                            }
                        }
                    }
                }
                // One sound plays per hit, only when at least one chain was made.
                if (find)  Game.PlaySound("Current", "wav", Pos, 0.5f, 1);

            }
        }

        protected override void OnUpdate()
        {
            cdTimer.Renew();
            if(cdTimer.canUse && buffCtl.lifeTime >= 0.5f)
            {
                // The random factor is rolled again on each loop test, so the burst size varies
                // between about level and three times level.
                for (int i = 0; i < buffCtl.level*Random(1f,3f); i++)
                {
                    CreateThunderEffect();
                }
                cdTimer.Use();
                // Each burst sets a new random delay of 0.15 to 0.65 s before the next.
                cdTimer.cdTime = Random(0.15f, 0.65f);
            }
        }
    }
}
