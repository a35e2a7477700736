/*
 * Gameplay HUD controller that turns the pause mark on or off through its selector. It also starts
 * the countdown animation found under the COUNT_DOWN layout. UpdateUI does nothing here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayHudUIUIController : DRANETECController 
{
	public enum UIStateEnum
    {
        PAUSE_BUTTON = 0,
        COUNT_DOWN
    }
	
	[System.Serializable]
	public class UIData
	{
		public UIStateEnum StateName;
		
		public DRANETECLayoutBase RootLayout;
	}
	
	[SerializeField]
	DRANETECSelector curSelector;
	
	/// <summary>
	/// Indexed by the UIStateEnum value, so element 1 must hold the count-down layout whatever its
	/// StateName says.
	/// </summary>
	[SerializeField]
	List<UIData> uiDataList;

    public GamePlayHudUIUIController() 
	{
	}

    #region UIEvent

    #endregion

    public override void UpdateUI()
    {
    }

    public void UpdatePauseButtonEnable(bool enable_flag = true)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Value:{3}", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name,enable_flag));

        if (enable_flag)
        {
            curSelector.SetActive("PauseMark");
        }
        else
        {
            // Hide("PauseMark") is used instead of selecting another child, so other selector
            // children are not switched in.
            curSelector.Hide("PauseMark");
        }
    }

    public void PlayCountDownAnimation(int total_num, float total_duration, Action complete_cb)
    {
        // GetComponentInChildren searches the root layout and its children. If none is found, no
        // countdown runs and complete_cb is never called.
        CountDownAnim count_down_anim = this.uiDataList[(int)UIStateEnum.COUNT_DOWN].RootLayout.gameObject.GetComponentInChildren<CountDownAnim>();
        if (count_down_anim != null)
        {
            count_down_anim.StartCountDown(total_num, total_duration, complete_cb);
        }
    }
}
