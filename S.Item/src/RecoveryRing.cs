/*
 * Defines an ornament worth 60 gold that adds 0.25 to the wearer's recoveryRate on wear and
 * subtracts the same amount on removal.
 */
namespace S.Item
{
    public class RecoveryRing : Ornament
    {
        protected override void OnStart()
        {
            base.OnStart();
            gold = 60;
        }

        protected override void OnWear(EventInfo eventInfo)
        {
            eventInfo.GetParams<CharaCtl>(0).info.recoveryRate += 0.25f;
        }

        protected override void OnRemove(EventInfo eventInfo)
        {
            eventInfo.GetParams<CharaCtl>(0).info.recoveryRate -= 0.25f;
        }
    }
}
