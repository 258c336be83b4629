/*
 * Defines an ornament worth 50 gold that adds 100 max HP while worn. It rescales current HP to
 * keep the same ratio and refreshes the character's UI binding after each change.
 */
namespace S.Item
{
    public class LifePendant : Ornament
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 50;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            float hpRate = charaCtl.info.hpRate;
            charaCtl.info.maxHp += 100;
            // Example: 200/400 = 0.5 becomes 0.5 × 500 = 250.
            charaCtl.info.hp = hpRate * charaCtl.info.maxHp;
            charaCtl.UpdateUIBindCtl();
        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            CharaCtl charaCtl = eventInfo.GetParams<CharaCtl>(0);
            float hpRate = charaCtl.info.hpRate;
            charaCtl.info.maxHp -= 100;
            charaCtl.info.hp = hpRate * charaCtl.info.maxHp;
            // The clamp keeps HP no higher than the reduced max.
            if (charaCtl.info.hp > charaCtl.info.maxHp)
            {
                charaCtl.info.hp = charaCtl.info.maxHp;
            }
            charaCtl.UpdateUIBindCtl();
        }
    }
}
