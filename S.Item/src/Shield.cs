/*
 * Serves as the base for shields: it runs the Equip start and appends Shield to the tag.
 */
namespace S.Item
{
    public class Shield : Equip
    {
        protected override void OnStart()
        {
            base.OnStart();
            tag += " Shield";
        }
    }
}
