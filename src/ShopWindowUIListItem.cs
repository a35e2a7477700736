/*
 * One shop list row; ItemSelected ignores it while IsDisable is true.
 */
using UnityEngine;

public class ShopWindowUIListItem : DRANETECListItem {

	public UILabel ItemName;
	public UILabel Price;
	public int ItemID;
	public bool IsDisable = false;
}
