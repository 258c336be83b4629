/*
 * An equipment subtype that only appends the Ornament tag after the Equip start behaviour.
 */
namespace S.Item
{
    public class Ornament : Equip
    {
        protected override void OnStart()
        {
            base.OnStart();
            tag += " Ornament";
        }
    }
}
