using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// Base for fadeable UI blocks; the base accessors do nothing and GetAlpha returns 0 until a
/// subclass overrides them.
/// </summary>
public class DRANETECLayoutBase : MonoBehaviour
{
    /// <summary>
    /// 是否可见
    /// </summary>
    public bool IsVisible;

    private void Awake()
    {
        // Applies the serialized IsVisible flag as full or zero alpha before any transition reads
        // GetAlpha.
        SetAlpha(IsVisible ? 1 : 0);//显示为1 隐藏为0
    }

    #region 基础接口

    /// <summary>
    /// 设置透明度
    /// </summary>
    /// <param name="alpha_value">传入的alpha值</param>
    public virtual void SetAlpha(float alpha_value)
    { }

    /// <summary>
    /// 获取透明度
    /// </summary>
    public virtual float GetAlpha()
    {
        return 0;
    }

    /// <summary>
    /// 设置Depth
    /// </summary>
    public virtual void SetDepth(int depth_value)
    { }

    #endregion

}
