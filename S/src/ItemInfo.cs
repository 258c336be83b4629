/// <summary>
/// DescriptionTagInfo pairs a placeholder tag with the text that ItemBase.ReplaceDescriptionTag
/// puts in its place; ItemInfo is an inventory stack holding its own freshly loaded ItemBase.
/// </summary>
public class DescriptionTagInfo
{
    public string tag;
    public string value;
    public DescriptionTagInfo(string tag,string value)
    {
        this.tag = tag;
        this.value = value;
    }
}

public class ItemInfo
{
    public string name;
    public int count;
    public ItemBase itemBase;
    public bool canDistroy;

    public ItemInfo(string name,int count=1)
    {
        this.name = name;
        this.count = count;
        itemBase= ItemBase.GetItemBase(name);
    }

    /// <summary>
    /// Refuses when the stack is empty or has no base; otherwise subtracts useCount even past zero,
    /// so count 1 with useCount 2 leaves -1.
    /// </summary>
    public bool Use(CharaCtl charaCtl,int useCount=1)
    {
        if (count > 0 && itemBase!=null)
        {
            itemBase.CallUse(new EventInfo((e) =>
            {
            },string.Empty,charaCtl,useCount));
            count -= useCount;
            if (count <= 0)
            {
                canDistroy = true;
            }
            return true;
        }
        return false;
    }
}
