/*
 * A weapon subtype that sets the "G_" model prefix, which Equip copies to the character at
 * binding, and appends the TwoHand tag.
 */
namespace S.Item
{
    //双手武器
    public class TwoHand : Wepon
    {
        protected override void OnStart()
        {
            base.OnStart();
            modelPrefix = "G_";
            tag += "TwoHand";
        }
    }
}
