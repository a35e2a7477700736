/*
 * Closes the others-menu pop-up when back is pressed. It logs the press and closes the pop-up
 * container directly, with no sound and no event pushed, unlike the menu pop-up's back handler.
 */
using UnityEngine;
using System.Reflection;

// 基本UIController Class *Link: DRANETECController
//-----------------------------------------------------------------
public class OthersMenuPopUpUIController : DRANETECController
{
    //---------------------------------------------
    // 継承用関数   ** オーバーライド **
    //---------------------------------------------
    /// <summary>
    ///   [ｵｰﾊﾞｰﾗｲﾄﾞ]ＵＩ内容更新（ＵＩを表示する前処理）
    /// </summary>
    public override void UpdateUI()
    {

    }

    public void BackButtonEvent()
    {
       	HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);

        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
    }
}
