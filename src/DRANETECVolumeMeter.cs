using System;
using UnityEngine;

/// <summary>
/// A volume meter of steps 0 to 5: a tap on a step reports it through OnValueChangedCB; SetVal
/// only shows a value, so setting it from that callback does not call back again.
/// </summary>
public class DRANETECVolumeMeter : MonoBehaviour
{
	public const int MAX_STEP = 5;

	public UIWidget curWidget;
	public Action<int> OnValueChangedCB;

	private int curVal;

	public void SetVal(int val)
	{
		curVal = Mathf.Clamp(val, 0, MAX_STEP);
	}

	public int GetVal()
	{
		return curVal;
	}

	/// <summary>
	/// A tap on the step of the given value.
	/// </summary>
	public void StepClicked(int val)
	{
		SetVal(val);
		if (OnValueChangedCB != null)
		{
			OnValueChangedCB(curVal);
		}
	}
}
