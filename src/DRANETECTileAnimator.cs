/*
 * Scrolls the texture of a DRANETECTextureLayout by moving its uvRect offset each frame, using
 * custom game time and leaving the size at one full tile.
 */
using UnityEngine;


/// <summary>
/// 需要CGUITextureLayout控件协同使用
/// 
/// </summary>
[RequireComponent(typeof(DRANETECTextureLayout))]
public class DRANETECTileAnimator : MonoBehaviour
{
    /// <summary>
    /// 左右移动的速度
    /// 
    /// </summary>
    [SerializeField]
    public float SpeedX = 0;
    /// <summary>
    /// 上下移动的速度
    /// 
    /// </summary>
    [SerializeField]
    public float SpeedY = 0;

    /// <summary>
    /// 目标图片的承载对象
    /// 
    /// </summary>
    [SerializeField]
    private DRANETECTextureLayout TargetTextureLayout;

    /// <summary>
    /// 计时器
    /// 
    /// </summary>
    private float time = 0;

    private void Start()
    {

    }

    private void Update()
    {
        //指定不修改TargetTextureLayout的UITexture.shader进行滚动
        time += TimeManagerScript.customDeltaTime;
        // Each speed is the number of seconds per full texture shift, so a larger value scrolls
        // more slowly. With SpeedX 4, the x offset is 0.5 after 2 seconds and 1 after 4. A speed
        // of 0 keeps that axis still, and a negative speed scrolls the other way.
        TargetTextureLayout.TargetTexture.uvRect = new Rect(SpeedX == 0? 0 : time / SpeedX, SpeedY == 0? 0 : time / SpeedY, 1, 1);
    }
}
