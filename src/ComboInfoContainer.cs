/*
 * Collects found combinations in nine lists by shape, each created empty in the constructor so
 * callers can add to them without null checks. IsHasCombos and NoBootsLength count entries across
 * all nine lists, while IsHasExplosion inspects only the Simple list. GetAllItemsInComboCoords
 * flattens the Simple, Crosses and SuperLong lists into coordinates. ToString builds a text dump
 * of six of the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboInfoContainer
{
	public List<CombinationInfo> Simple;
	public List<CombinationInfo> Crosses;
    public List<CombinationInfo> SixStarsHorizontal;
    public List<CombinationInfo> SixStarsVertical;
    public List<CombinationInfo> EightStars;
    public List<CombinationInfo> LongHorizontal;
	public List<CombinationInfo> LongVertical;
	public List<CombinationInfo> SuperLong;
	public List<CombinationInfo> SameColor;
	
	public ComboInfoContainer()
	{
		Simple = new List<CombinationInfo> ();
		Crosses = new List<CombinationInfo> ();
		LongHorizontal = new List<CombinationInfo> ();
		LongVertical = new List<CombinationInfo> ();
		SuperLong = new List<CombinationInfo> ();
		SameColor = new List<CombinationInfo> ();
        SixStarsHorizontal = new List<CombinationInfo>();
        SixStarsVertical = new List<CombinationInfo>();
        EightStars = new List<CombinationInfo>();
    }

	/// <summary>
	/// Each non-empty list gets a header, then per combo a center line when Center is set and an
	/// items line of coordinates appended with no separators. A Simple combo centered at c with
	/// items a and b yields "simple: \ncenter: c\nitems: ab\n".
	/// </summary>
	public override string ToString ()
	{
		string output = string.Empty;
		if (Simple.Count > 0)
		{
			output += "simple: \n";
			foreach (CombinationInfo item in Simple)
			{
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
				{
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
					{
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		if (Crosses.Count > 0)
        {
			output += "crosses: \n";
			foreach (CombinationInfo item in Crosses)
            {
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
                {
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
                    {
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		if (LongHorizontal.Count > 0)
        {
			output += "LongH: \n";
			foreach (CombinationInfo item in LongHorizontal)
            {
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
                {
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
                    {
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		if (LongVertical.Count > 0)
        {
			output += "LongV: \n";
			foreach (CombinationInfo item in LongVertical)
            {
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
                {
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
                    {
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		if (SuperLong.Count > 0)
        {
			output += "SuperLong: \n";
			foreach (CombinationInfo item in SuperLong)
            {
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
                {
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
                    {
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		if (SameColor.Count > 0)
        {
			output += "SameColor: \n";
			foreach (CombinationInfo item in SameColor)
            {
				if (item.Center != null)
					output += "center: " + item.Center.Coords + "\n";
				
				if (item.Items.Count > 0)
                {
					output += "items: ";
					foreach (BaseItem basItem in item.Items)
                    {
						output += basItem.Coords;
					}
					output += "\n";
				}
			}
		}
		return output;
	}

	/// <summary>
	/// True when any of the nine lists is non-empty, the same as NoBootsLength() &gt; 0.
	/// </summary>
	public bool IsHasCombos ()
	{
		return Simple.Count + Crosses.Count + LongHorizontal.Count + LongVertical.Count + SuperLong.Count + SameColor.Count + SixStarsHorizontal.Count + SixStarsVertical.Count + EightStars.Count > 0;
	}

	/// <summary>
	/// Only Simple combos are checked. Items are copied into a new list so that adding the center
	/// leaves combo.Items untouched. Returns true at the first Fish that both can damage the back
	/// field and is an explosion type.
	/// </summary>
	public bool IsHasExplosion () {
		foreach (var combo in Simple) {

            List<BaseItem> itemsList = new List<BaseItem>(combo.Items);

            if (combo.Center != null)
            {
                itemsList.Add(combo.Center);
            }
            
			foreach (var item in itemsList) {
				if (item is Fish) {
					var fish = item as Fish;
					if (fish != null && fish.IsCanDamageBackField() && fish.IsExplosionType()) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Total combos across all nine lists; for example two simple and one cross give 3.
	/// </summary>
	public int NoBootsLength ()
	{
		return Simple.Count + Crosses.Count + LongHorizontal.Count + LongVertical.Count + SuperLong.Count + SameColor.Count + SixStarsHorizontal.Count + SixStarsVertical.Count + EightStars.Count;
	}

	/// <summary>
	/// Output holds each combo's item coords followed by its center coords, in Simple, Crosses,
	/// SuperLong order. Duplicates are kept, so a tile shared by two combos appears twice.
	/// CrossList and LongList, when given, are cleared first and then receive only the Crosses and
	/// SuperLong coords respectively.
	/// </summary>
	public List<ItemCoords> GetAllItemsInComboCoords (List<ItemCoords> CrossList = null, List<ItemCoords> LongList = null)
    {
		List<ItemCoords> output = new List<ItemCoords> ();

		if (CrossList != null)
			CrossList.Clear();
		if (LongList != null)
			LongList.Clear();
		
		foreach (CombinationInfo item in Simple)
        {
			foreach (BaseItem basItem in item.Items)
            {
				output.Add(basItem.Coords);
			}
			output.Add(item.Center.Coords);
		}
		
		foreach(CombinationInfo item in Crosses)
        {
			foreach(BaseItem basItem in item.Items)
            {
				if (CrossList != null)
					CrossList.Add(basItem.Coords);
				output.Add(basItem.Coords);
			}
			
			output.Add(item.Center.Coords);
			if (CrossList != null)
				CrossList.Add(item.Center.Coords);
		}
		
		foreach(CombinationInfo item in SuperLong)
        {
			foreach(BaseItem basItem in item.Items)
            {
				output.Add(basItem.Coords);
				if (LongList != null)
					LongList.Add(basItem.Coords);
			}
			
			output.Add(item.Center.Coords);
			if (LongList != null)
				LongList.Add(item.Center.Coords);
		}
		return output;
	}
}
