/*
 * Adapts DRANETECLayoutBase to an NGUI UISprite: alpha and depth are written to TargetSprite, and
 * IsVisible follows the alpha.
 */
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// 精灵使用在UI上面，
/// 
/// </summary>
[RequireComponent(typeof(UISprite))]
public class DRANETECSpriteLayout : DRANETECLayoutBase
{
    public UISprite TargetSprite;


    #region 基础接口

    /// <summary>
    /// 设置透明
    /// 
    /// </summary>
    public override void SetAlpha(float alpha_value)
    {
        TargetSprite.alpha = alpha_value;
        // Any positive alpha counts as visible. For example, 0.01 sets IsVisible to true and only
        // exactly 0 clears it.
        IsVisible = (alpha_value > 0);
    }

    /// <summary>
    /// 设置图片的图层
    /// 
    /// </summary>
    public override void SetDepth(int depth_value)
    {
        TargetSprite.depth = depth_value;
    }

    /// <summary>
    /// 取得图片的透明度
    /// 
    /// </summary>
    public override float GetAlpha()
    {
        return TargetSprite.alpha;
    }

    #endregion

}
