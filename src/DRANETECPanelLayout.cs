using ValraDor.ProjectG.ClientCore;
using UnityEngine;


/// <summary>
/// 用于定义Unity NGUI 的 UIPanel的UI区块
/// 
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class DRANETECPanelLayout : DRANETECLayoutBase
{
    /// <summary>
    /// UIPanel的UI对象
    /// 
    /// </summary>
    public UIPanel TargetPanel;

    #region 基础接口

    /// <summary>
    /// 设置透明度
    /// 
    /// </summary>
    public override void SetAlpha(float alpha_value)
    {
        // IsVisible follows the alpha so any value above 0 counts as visible.
        TargetPanel.alpha = alpha_value;
        IsVisible = (alpha_value > 0);
    }

    /// <summary>
    /// 设置图层
    /// 
    /// </summary>
    public override void SetDepth(int depth_value)
    {
        // Panel depth orders whole panels against each other.
        TargetPanel.depth = depth_value;
    }

    /// <summary>
    /// 取得图层的透明度
    /// 
    /// </summary>
    public override float GetAlpha()
    {
        // Returns the panel alpha, which transitions use as their starting point.
        return TargetPanel.alpha;
    }

    #endregion


}
