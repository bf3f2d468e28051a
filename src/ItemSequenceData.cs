using System.Collections.Generic;

/// <summary>
/// A chain of damage started by one item: the item, the centres, the damaged and the near items.
/// </summary>
public class ItemSequenceData
{
    public BaseItem MainItem;
    public List<BaseItem> CenterList = new List<BaseItem>();
    public List<BaseItem> DamageList = new List<BaseItem>();
    public List<BaseItem> NearList = new List<BaseItem>();
}
