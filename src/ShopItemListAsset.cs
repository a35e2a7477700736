/*
 * An inspector-edited list of shop items that returns an item by its list position; an
 * out-of-range index throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemListAsset : ScriptableObject
{
	public enum ItemIDEnum
	{
		BOM     = 0,
        POTION  = 1,
	}

	[System.Serializable]
	public class ItemData
	{
		public string Name ;
		public int    ItemID ;
		public int    Price ;
	}

	public List<ItemData> ItemList ;

	public ItemData GetItemData(int index)
	{
		return ItemList[index];
	}
}
