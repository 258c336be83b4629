/*
 * Defines an ornament worth 80 gold that strikes the wearer's AI enemy from OnUpdate whenever its
 * cooldown timer allows. Each strike deals 10 + 5 × def damage and applies the Thunder buff. It
 * also staggers the target if that target has no special status.
 */
using UnityEngine;

namespace S.Item
{
    public class GuardianThunderRing : Ornament
    {
        private CharaCtl charaCtl;
        /// <summary>
        /// Renewed every update. Use is called only after a strike, so with no living enemy the
        /// ring stays ready and fires on the first update that finds one.
        /// </summary>
        private CDTimer canAtkTimer = new CDTimer(5);
        private bool add;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 80;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            // OnUpdate reads this field's ai, so the ring must be worn before its first update.
            charaCtl = eventInfo.GetParams<CharaCtl>(0);
        }

        protected override void OnUpdate()
        {
            canAtkTimer.Renew();
            if (canAtkTimer.canUse)
            {
                if (charaCtl.ai.enemy != null)
                {
                    if (charaCtl.ai.enemy.isLiving)
                    {
                        var aim = charaCtl.ai.enemy;
                        EffectCtl.Create(aim.transform.position, "ParSys/ThunderBreak");
                        // Example: def 4 gives 10 + 20 = 30 damage.
                        var damage = 10 + charaCtl.info.def * 5;
                        aim.info.hp -= damage;
                        SpriteNumCtl.Create(aim.shapeCollider.bounds.center, "-" + damage, "Thunder");
                        BuffCtl.Create(aim, "Thunder", 2, 5);
                        if (aim.specialStatus == CharaCtl.SpecialStatus.None)
                            aim.ToHitState(0.25f);
                        canAtkTimer.Use();
                    }
                }
            }
        }
    }
}
