/*
 * A one-hand mace worth 80 gold that gives 25 attack and base attack speed 0.75, plus a stun on a
 * 10-unit cooldown. While the stun is charged, a glow effect sits on the weapon. The next hit then
 * applies Dizzy and sets parameter 3 of the attack event, and the cooldown restarts when that
 * attack animation ends.
 */
using UnityEngine;

namespace S.Item
{
    public class Mace : OneHand
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 80;
        }

        protected override void BindChara()
        {
            wearName = "Parts/Chara/NewChara@Mace";
        }
        protected override void Wear()
        {
            AddEquipAttributeInfo("atk", 25);
            av.info.baseAtkSpeed = 0.75f;
        }
        CDTimer stunCDTimer = new CDTimer(10);
        EffectCtl lastStunEffect;
        protected override void OnUpdate()
        {
            // The cooldown advances every frame. The glow is created once it is ready, and
            // lastStunEffect prevents a second copy.
            stunCDTimer.Renew();
            if (stunCDTimer.canUse && lastStunEffect == null)
            {
                lastStunEffect = EffectCtl.Create(av.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall", 0);
            }
        }
        bool createEvent;
        protected override void OnAtk(EventInfo eventInfo)
        {
            CharaCtl atkCharaCtl = eventInfo.GetParams<CharaCtl>(1);
            bool pass = eventInfo.GetParams<bool>(3);
            if (stunCDTimer.canUse)
            {
                //有额外效果
                BuffCtl.Create(atkCharaCtl, "Dizzy", 1, 5);
                eventInfo.SetParams(3, true);
                //添加间隔
                if (!createEvent)
                {
                    av.aniPlayer.AddEvent(new EventInfo(e =>
                    {
                        // Destroying the glow makes lastStunEffect compare equal to null under
                        // Unity's overloaded ==, so OnUpdate can create a new glow once the
                        // cooldown refills.
                        Destroy(lastStunEffect.gameObject);
                        stunCDTimer.Use();
                        createEvent = false;
                    }, "end"));
                    createEvent = true;
                }

            }
        }
    }
}
