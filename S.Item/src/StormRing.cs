/*
 * Defines an ornament worth 50 gold that adds 0.5 crit rate and 0.5 crit damage rate for an attack
 * on a Dizzy target and removes both when that attack ends.
 */
namespace S.Item
{
    public class StormRing : Ornament
    {
        /// <summary>
        /// Records whether BeforeAtk applied the bonus, so OnAtkEnd subtracts only what was added.
        /// </summary>
        private bool add;

        protected override void OnStart()
        {
            base.OnStart();
            gold = 50;
        }

        protected override void BeforeAtk(EventInfo eventInfo)
        {
            var src = eventInfo.GetParams<CharaCtl>(0);
            if (eventInfo.GetParams<CharaCtl>(1).HasBuff("Dizzy"))
            {
                add = true;
                src.info.critRate += 0.5f;
                src.info.critDamageRate += 0.5f;
            }
            else
            {
                add = false;
            }
        }

        protected override void OnAtkEnd(EventInfo eventInfo)
        {
            if (add)
            {
                var src = eventInfo.GetParams<CharaCtl>(4);
                src.info.critRate -= 0.5f;
                src.info.critDamageRate -= 0.5f;
            }
        }
    }
}
