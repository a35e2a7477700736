/*
 * Adapts DRANETECLayoutBase to an NGUI UITexture: alpha and depth are written to TargetTexture,
 * and IsVisible is updated with the alpha.
 */
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// UITexture块,正常说法为图片的UI UITexture是NGUI里面用的图片
/// 
/// </summary>
[RequireComponent(typeof(UITexture))]
public class DRANETECTextureLayout : DRANETECLayoutBase
{
    /// <summary>
    /// 目标Texture，执行透明、深度等操作
    /// </summary>
    public UITexture TargetTexture;

    #region 基础接口

    /// <summary>
    /// 设置透明度
    /// 
    /// </summary>
    public override void SetAlpha(float alpha_value)
    {
        TargetTexture.alpha = alpha_value;
        // IsVisible is true for any alpha above 0, so a partial fade still counts as visible.
        IsVisible = (alpha_value > 0);
    }

    /// <summary>
    /// 设置图层
    /// 
    /// </summary>
    public override void SetDepth(int depth_value)
    {
        TargetTexture.depth = depth_value;
    }

    /// <summary>
    /// 取得透明度
    /// 
    /// </summary>
    public override float GetAlpha()
    {
        return TargetTexture.alpha;
    }

    #endregion

}
