/*
 * Serves as the base for dual-wield weapons: it sets the W&W_ model prefix and appends DualWield
 * to the tag.
 */
namespace S.Item
{
    public class DualWield : Wepon
    {
        protected override void OnStart()
        {
            base.OnStart();
            modelPrefix = "W&W_";
            tag += "DualWield";
        }
    }
}
