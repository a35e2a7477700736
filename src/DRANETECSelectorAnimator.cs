/*
 * Cycles a DRANETECSelector through options 0 to NumberOfFrame-1, showing each for DelayInSeconds
 * of custom game time. Play restarts from option 0. Stop freezes Update, and Resume continues from
 * the saved counters. Show selects an option directly without changing playback state.
 */
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// 选择器动画
/// 
/// </summary>
[RequireComponent(typeof(DRANETECSelector))]
public class DRANETECSelectorAnimator : MonoBehaviour
{
    /// <summary>
    /// 时间计数器
    /// 
    /// </summary>
    private float timeCounter;
    /// <summary>
    /// 动画状态
    /// 
    /// </summary>
    private int animState;

    /// <summary>
    /// 帧数
    /// 
    /// </summary>
    public int NumberOfFrame;
    ///<summary>
    /// 延迟秒数
    /// 
    /// </summary>
    public float DelayInSeconds;

    /// <summary>
    /// 是否处于播放状态
    /// 
    /// </summary>
    private bool isPlaying;


    /// <summary>
    /// 当前选择器
    /// 
    /// </summary>
    [SerializeField]
    private DRANETECSelector currentSelector;

    #region Lifecycle

    private void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        // While animState is 0, SetActive(0) is called every frame; the selector skips these
        // repeats unless MultipleMode is on.
        if (animState == 0)
        {
            currentSelector.SetActive(0);
        }

        timeCounter += TimeManagerScript.customDeltaTime;
        // Example: with DelayInSeconds 0.5, the ratio reaches 1 once 0.5 seconds have built up,
        // and the next frame is shown.
        var alpha = Mathf.Clamp(timeCounter / DelayInSeconds, 0f, 1f);
        if (alpha == 1f)
        {
            animState++;
            timeCounter = 0f;
            // The modulo wraps the sequence. With NumberOfFrame 3, the options shown run 0, 1, 2,
            // 0, 1, and so on.
            currentSelector.SetActive(animState % NumberOfFrame);
        }
    }

    #endregion
    #region External Interface Methods

    /// <summary>
    /// 强制定格播放某一帧
    /// 
    /// </summary>
    public void Show(int idx = 0)
    {
        currentSelector.SetActive(idx);
    }

    /// <summary>
    /// 开始播放
    /// 
    /// </summary>
    public void Play()
    {
        // Restarting resets the timer and frame, unlike Resume, which keeps both.
        timeCounter = 0f;//重新计时
        animState = 0;
        isPlaying = true;
    }

    /// <summary>
    /// 恢复播放
    /// 
    /// </summary>
    public void Resume()
    {
        isPlaying = true;
    }

    /// <summary>
    /// 停止播放
    /// 
    /// </summary>
    public void Stop()
    {
        isPlaying = false;
    }

    #endregion
}
