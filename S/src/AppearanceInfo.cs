/// <summary>
/// 角色外观信息
/// </summary>
public class AppearanceInfo
{
    /// <summary>
    /// Body slot an appearance entry applies to; EquipInfo.AddAppearance pairs it with a name.
    /// </summary>
    public enum Type
    {
        LeftHand,
        RightHand,
        Head,
        Hair,
        Body,
        CLock,
    }

    public Type type;
    public string name;

    public AppearanceInfo(Type type, string name)
    {
        this.type = type;
        this.name = name;
    }
}
