/*
 * Serves as the base for one-handed weapons: it sets the W&S_ model prefix and appends OneHand to
 * the tag.
 */
namespace S.Item
{
    public class OneHand : Wepon
    {
        protected override void OnStart()
        {
            base.OnStart();
            modelPrefix = "W&S_";
            tag += "OneHand";
        }
    }
}
