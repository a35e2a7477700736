/*
 * Holds area and stage strings that are set from outside, and copies them into the two labels when
 * UpdateUI runs.
 */
using UnityEngine;

public class PausePopUpUIController : DRANETECController
{
	[SerializeField]
	private UILabel areaLabel;
	[SerializeField]
	private UILabel stageLabel;
	[SerializeField]
	private UI2DSprite wallCollider;

	public string AreaLabel;
	public string StageLabel;

	public override void UpdateUI()
	{
		areaLabel.text = AreaLabel;
		stageLabel.text = StageLabel;
	}
}
