/*
 * Handles the menu pop-up's back action: it logs the press, lets MenuPopUpUIEvent play the cancel
 * sound and push OnClose, then closes the pop-up.
 */
using UnityEngine;
using System.Reflection;

// 基本UIController Class *Link: DRANETECController
//-----------------------------------------------------------------
public class MenuPopUpUIController : DRANETECController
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

        var uEvent = GetComponent<MenuPopUpUIEvent>();
        uEvent.CloseButtonClick();
        // The container is closed here in addition to the OnClose event pushed just before.
        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
    }
}
