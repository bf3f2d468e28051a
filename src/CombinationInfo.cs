using System.Collections.Generic;

/// <summary>
/// One combination: its items and the item the resulting super fish is made on.
/// </summary>
public class CombinationInfo
{
    public BaseItem Center;
    public List<BaseItem> Items = new List<BaseItem>();
}
