/*
 * Holds the pop-up currently shown inside the container and a background-click flag.
 */
using UnityEngine;

public class PopUpWindowContainerUIController : DRANETECController
{
	public DRANETECController ActivePopUp;
	[SerializeField]
	public bool EnableBackgroundClick = true;

	public override void UpdateUI()
	{
	}
}
