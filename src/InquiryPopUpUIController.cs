/*
 * Controls the inquiry pop-up's back action: it logs the press and hands the rest to the
 * InquiryPopUpUIEvent on the same GameObject, which plays the sound and reports to the
 * ViewManager.
 */
using UnityEngine;
using System.Reflection;

// 基本UIController Class *Link: DRANETECController
//-----------------------------------------------------------------
public class InquiryPopUpUIController : DRANETECController
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel detailLabel;
    public string TitleText = string.Empty;
    public string DetailText = string.Empty;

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

        // GetComponent looks only on this GameObject, so the pop-up must carry an
        // InquiryPopUpUIEvent or the next call throws.
        var uEvent = GetComponent<InquiryPopUpUIEvent>();
        uEvent.BackButton();
        
    }
}
