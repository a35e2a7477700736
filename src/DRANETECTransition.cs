/*
 * Drives alpha fades on the DRANETECLayoutBase targets in TransitionList, using a state machine
 * that Update advances with custom game time. Show and Hide fade only the first entry in or out,
 * then call back. NextTransition runs one entry through fade in, display and fade out. Play does
 * this for every entry in turn and calls back once at the end. The component disables itself in
 * Awake and re-enables when a transition starts, so Update works only while one is active. The
 * callback receives the 1-based position of the entry just handled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// 过渡
///     1.初始设置隐藏状态
///     2.dissolve方式：选择LayoutBase的组件，设置Hide/Show 或是自动设置 InTransitionTime/OutTransitionTime（设置为0立即Hide/Show, 设置为大于0进行渐变过渡)
///     3.调用Show/Hide方法可启动过渡 
/// 
/// </summary>
public class DRANETECTransition : MonoBehaviour
{
    /// <summary>
    /// 过渡类型设定
    /// </summary>
    public enum DRANETECTransitionTypeEnum
    {
        /// <summary>
        /// 正常
        /// 
        /// </summary>
        NORMAL,
        /// <summary>
        /// 溶解
        /// 
        /// </summary>
        DISSOLVE,//溶解
    }

    /// <summary>
    /// 过渡状态：淡入 -> 持续显示 -> 淡出
    /// </summary>
    private enum DRANETECTransitionStateEnum
    {
        //无过渡
        NONE,
        //淡入显示
        FADE_IN,
        //淡出隐藏
        FADE_OUT,
        //持续状态
        DISPLAYING,
        //显示
        SHOW_IN,
        //隐藏
        HIDE_OUT
    }

    /// <summary>
    /// Settings for one entry. All times are in seconds of custom game time.
    /// </summary>
    [Serializable]
    public class DRANETECTransitionData
    {
        //设置为0立即，大于0时渐变淡入
        public float InTransitionTime;
        //设置为0立即，大于0时渐变淡出
        public float OutTransitionTime;
        
        /// <summary>
        /// 持续停留秒数
        /// </summary>
        public float DisplayTime;
        //过渡的类型（溶解？）
        public DRANETECTransitionTypeEnum TransitionType;
        //过渡的UI组件
        public DRANETECLayoutBase TargetUI;
    }

    /// <summary>
    /// 当前的位置
    /// </summary>
    private int currentTargetID;
    /// <summary>
    /// 当前过渡状态
    /// </summary>
    private DRANETECTransitionStateEnum currentTransitionState;
    /// <summary>
    /// 当前过渡对象
    /// </summary>
    private DRANETECTransitionData currentTarget;
    /// <summary>
    /// 过渡列表
    /// </summary>
    [SerializeField]
    public List<DRANETECTransitionData> TransitionList;
    /// <summary>
    /// 是否过渡
    /// </summary>
    private bool isInTransition;
    /// <summary>
    /// 是否自动播放
    /// </summary>
    private bool isAutoPlay;
    /// <summary>
    /// 是否暂停
    /// </summary>
    private bool isPaused;
    /// <summary>
    /// 过渡时间计数
    /// </summary>
    private float transitionTimeCounter;
    /// <summary>
    /// 完成回调
    /// </summary>
    private Action<int> completeCB;

    #region Lifecycle
    
    /// <summary>
    /// Disabled so that Update does no work until Show, Hide, NextTransition or Play enables it.
    /// </summary>
    private void Awake()
    {
        this.enabled = false;
        isInTransition = false;
        isAutoPlay = false;

        currentTargetID = 0;
        currentTarget = null;

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Start", DateTime.UtcNow, this.GetType().Name,
            MethodInfo.GetCurrentMethod().Name));
    }

    private void Update()
    {

        // Stop clears currentTarget and isInTransition, so either one halts the effects; Pause
        // stops the timer, so the alpha holds where it is.
        if (!isPaused && isInTransition && (currentTarget != null))
        {
            transitionTimeCounter += TimeManagerScript.customDeltaTime;
            doTransitionEffects();
        }

    }

    #endregion

    #region GUILayout - Transition 机制

    /// <summary>
    /// 跳到下一个过渡阶段
    /// </summary>
    public void NextTransition(Action<int> complete_cb)
    {
        if (TransitionList.Count > 0)
        {
            // currentTargetID counts the entries started so far, so once the last one has started,
            // further calls do nothing. Show and Hide set it to 1, so a NextTransition after them
            // starts the second entry.
            if (currentTargetID < TransitionList.Count)
            {
                this.isAutoPlay = false;
                this.completeCB = complete_cb;
                this.currentTransitionState = DRANETECTransitionStateEnum.FADE_IN;
                // Incremented before indexing. Starting from 0, it becomes 1 and TransitionList[0]
                // plays.
                this.currentTargetID++;
                this.currentTarget = TransitionList[currentTargetID - 1];
                this.transitionTimeCounter = 0.0f;
                this.isInTransition = true;

                this.enabled = true;
            }
        }
    }

    /// <summary>
    /// 瞬间显示
    /// </summary>
    public void Show(Action<int> complete_cb)
    {
        if (TransitionList.Count > 0)
        {
            this.isAutoPlay = false;
            this.completeCB = complete_cb;
            // SHOW_IN fades the first entry from 0 up to full over its InTransitionTime and then
            // calls back.
            this.currentTransitionState = DRANETECTransitionStateEnum.SHOW_IN;
            this.currentTargetID = 1;
            this.currentTarget = TransitionList[currentTargetID - 1];
            this.transitionTimeCounter = 0.0f;
            this.isInTransition = true;

            this.enabled = true;
        }
    }
    /// <summary>
    /// 瞬间消失
    /// </summary>
    public void Hide(Action<int> complete_cb)
    {
        if (TransitionList.Count > 0)
        {
            isAutoPlay = false;
            this.completeCB = complete_cb;
            // HIDE_OUT fades the first entry from full down to 0, whatever its alpha was before.
            this.currentTransitionState = DRANETECTransitionStateEnum.HIDE_OUT;

            this.currentTargetID = 1;
            this.currentTarget = TransitionList[currentTargetID - 1];
            this.transitionTimeCounter = 0.0f;
            this.isInTransition = true;

            this.enabled = true;
        }
    }

    /// <summary>
    /// 直接停止过渡过程
    /// </summary>
    public void Stop()
    {
        // Stop calls the callback with the current position even in the middle of a fade, and
        // leaves the alpha where it is.
        this.isInTransition = false;
        this.currentTarget = null;

        if (this.completeCB != null)
        {
            completeCB(currentTargetID);
        }
    }

    /// <summary>
    /// 直接暂停
    /// </summary>
    public void Pause()
    {
        // The component stays enabled while paused; only the timer stops building up.
        this.isPaused = true;
    }

    /// <summary>
    /// 直接开始
    /// </summary>
    public void Resume()
    {
        this.isPaused = false;
    }

    /// <summary>
    /// 自动播放过渡过程
    /// </summary>
    public void Play(Action<int> complete_cb)
    {
        if (TransitionList.Count > 0)
        {
            // Play is ignored only while the last entry is still running; a finished sequence, or
            // one ended by Show or Hide, plays again from the first entry.
            if (currentTargetID < TransitionList.Count || currentTransitionState == DRANETECTransitionStateEnum.NONE)
            {
                this.completeCB = complete_cb;
                // Reset to 0 and then incremented below, so Play always starts with
                // TransitionList[0].
                this.currentTargetID = 0;

                this.currentTargetID++;
                this.currentTarget = TransitionList[currentTargetID - 1];

                HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}] CurTargetIsNull:{3}", DateTime.UtcNow, GetType().Name,
                    MethodInfo.GetCurrentMethod().Name, (currentTarget == null)));
                // Sets the counter from the current alpha; at alpha 1 it is 0, and at alpha 0.5 it
                // is -1, so the fade takes longer before reaching full. At alpha 0 it starts from 0.
                transitionTimeCounter = currentTarget.TargetUI.GetAlpha() > 0f ? 1f - 1f / currentTarget.TargetUI.GetAlpha() : 0f;
                
                this.currentTransitionState = DRANETECTransitionStateEnum.FADE_IN;
                // isAutoPlay makes the end of each fade out move on to the next entry instead of
                // stopping.
                this.isAutoPlay = true;
                this.isInTransition = true;

                this.enabled = true;
            }
        }
    }

    #endregion

    #region Effects of Transition

    /// <summary>
    /// 过渡的效果
    /// </summary>
    private void doTransitionEffects()
    {
        // Each state turns the counter into a 0 to 1 progress value over that state's duration and
        // ends when the value clamps to exactly 1.
        var alpha = 0f;
        switch (currentTransitionState)
        {
            case DRANETECTransitionStateEnum.SHOW_IN:
                // Example: with InTransitionTime 0.5, a counter of 0.25 gives alpha 0.5, and full
                // alpha is reached at 0.5 seconds.
                alpha = Mathf.Clamp(transitionTimeCounter / currentTarget.InTransitionTime, 0f, 1f);
                currentTarget.TargetUI.SetAlpha(alpha);
                if (alpha.Equals(1f))
                {
                    this.currentTransitionState = DRANETECTransitionStateEnum.NONE;
                    this.transitionTimeCounter = 0.0f;

                    if (completeCB != null)
                    {
                        completeCB(this.currentTargetID);
                    }
                    // State NONE plus the disabled component lets Play start again later.
                    this.enabled = false;
                }
                break;
            case DRANETECTransitionStateEnum.HIDE_OUT:
                // Hide reads InTransitionTime, not OutTransitionTime. With 0.4 seconds and a
                // counter of 0.1, the alpha written is 0.75.
                alpha = Mathf.Clamp(transitionTimeCounter / currentTarget.InTransitionTime, 0f, 1f);
                currentTarget.TargetUI.SetAlpha(1f-alpha);
                if (alpha.Equals(1f))
                {
                    this.currentTransitionState = DRANETECTransitionStateEnum.NONE;
                    this.transitionTimeCounter = 0.0f;

                    if (completeCB != null)
                    {
                        completeCB(this.currentTargetID);
                    }
                    this.enabled = false;
                }
                break;
            case DRANETECTransitionStateEnum.FADE_IN:
                // When Play starts from a partial alpha, the counter can begin below 0. Until it
                // passes 0, the clamp keeps writing alpha 0.
                alpha = Mathf.Clamp(transitionTimeCounter / currentTarget.InTransitionTime, 0f, 1f);
                currentTarget.TargetUI.SetAlpha(alpha);
                if (alpha.Equals(1f))
                {
                    // Full alpha has been reached, so the hold on screen begins with a fresh
                    // counter.
                    this.currentTransitionState = DRANETECTransitionStateEnum.DISPLAYING;
                    this.transitionTimeCounter = 0.0f;
                }
                break;

            case DRANETECTransitionStateEnum.FADE_OUT:

 
                // The counter starts at 1 minus the alpha, as set when DISPLAYING ends. From alpha
                // 1 it starts at 0, so an OutTransitionTime of 2 takes the full 2 seconds.
                alpha = Mathf.Clamp(transitionTimeCounter / currentTarget.OutTransitionTime, 0f, 1f);
                currentTarget.TargetUI.SetAlpha(1f - alpha);
                #region 动画处理
                if (alpha.Equals(1f))
                {
                    if (this.completeCB != null)
                    {
                        // Without autoplay, the callback runs after each entry. With autoplay it
                        // runs only after the last one; for example, Play over 3 entries calls
                        // back once, with 3.
                        if (!isAutoPlay || (isAutoPlay && (currentTargetID == TransitionList.Count)))
                        {
                            completeCB(this.currentTargetID);
                        }

                    }
                    this.transitionTimeCounter = 0.0f;

                    // Autoplay moves on to the next entry and fades it in, starting from its
                    // current alpha.
                    if (this.isAutoPlay && currentTargetID < TransitionList.Count)
                    {
                        this.currentTransitionState = DRANETECTransitionStateEnum.FADE_IN;
                        this.currentTargetID++;
                        this.currentTarget = TransitionList[currentTargetID-1];
                        this.transitionTimeCounter = currentTarget.TargetUI.GetAlpha() > 0f ? 1f - 1f / currentTarget.TargetUI.GetAlpha() : 0f;
         
                        if (currentTarget == null)
                        {
                            this.enabled = false;
                        }



                    }
                    else
                    {
                        // The last entry, or a single NextTransition, ends here. State NONE lets
                        // Play restart the sequence.
                        this.currentTransitionState = DRANETECTransitionStateEnum.NONE;
                        this.isInTransition = false;

                        this.enabled = false;


                    }
                }
                #endregion

                break;
            case DRANETECTransitionStateEnum.DISPLAYING:
                //ALPHA=1之后开始持续计时
                alpha = Mathf.Clamp(transitionTimeCounter / currentTarget.DisplayTime, 0f, 1f);
                if (alpha.Equals(1f))
                {
                    this.currentTransitionState = DRANETECTransitionStateEnum.FADE_OUT;
                    // Offsets the fade out so that a target already below full alpha needs less
                    // time to reach 0.
                    this.transitionTimeCounter = 1f - currentTarget.TargetUI.GetAlpha();
                }
                break;

        }


    }

    #endregion

}
