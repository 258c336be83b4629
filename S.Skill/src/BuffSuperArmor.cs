/*
 * Super armor status. It is set on start and re-asserted every frame, so other code clearing it
 * mid-buff is overridden; it resets to None at end.
 */
using static CharaCtl;

namespace S.Skill
{
    public class BuffSuperArmor : BuffBase
    {
        protected override void OnStart()
        {
            chara.specialStatus = SpecialStatus.SuperArmor;
        }

        protected override void OnUpdate()
        {
            chara.specialStatus = SpecialStatus.SuperArmor;
        }

        protected override void OnEnd()
        {
            chara.specialStatus = SpecialStatus.None;
        }
    }
}
