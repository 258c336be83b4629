/*
 * An equipment subtype for the weapon slot that only appends the Wepon tag after the Equip start
 * behaviour.
 */
namespace S.Item
{
    //武器，穿戴到武器栏
    public class Wepon : Equip
    {
        protected override void OnStart()
        {
            base.OnStart();
            tag += " Wepon";
        }
    }
}
