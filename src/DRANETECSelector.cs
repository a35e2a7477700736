/*
 * Treats each direct child that has a DRANETECLayoutBase as one option. Options can be found by
 * position or by GameObject name, and only one is shown at a time, by alpha. SetActive hides the
 * others through hideAll and then shows the requested option. If the option has a
 * DRANETECTransition, that transition runs the fade; completion callbacks fire only after the show
 * or hide has finished. currentSelected, curSelectedID and curSelectedLabel record the last option
 * shown or hidden, and SetActive compares against them to skip repeats. In MultipleMode nothing is
 * hidden and repeats are not skipped, so options can stack.
 */
using System;
using System.Collections.Generic;
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// 选择控件
/// 
/// </summary>
public class DRANETECSelector : MonoBehaviour
{
    /// <summary>
    /// 根据名称hash查找的选择库
    /// 
    /// </summary>
    private Dictionary<string, DRANETECLayoutBase> selectionDict;
    /// <summary>
    /// 根据索引值查找的选择库
    /// 
    /// </summary>
    private List<DRANETECLayoutBase> selectionList;

    /// <summary>
    /// 当前被选择的对象
    /// 
    /// </summary>
    private DRANETECLayoutBase currentSelected;
    /// <summary>
    /// 当前被选择的选项索引值
    /// 
    /// </summary>
    private int curSelectedID;
    /// <summary>
    /// 当前被选择的选项名称
    /// 
    /// </summary>
    private string curSelectedLabel;

    /// <summary>
    /// 是否为批量重叠模式 
    /// 
    /// </summary>
    [SerializeField]
    public bool MultipleMode = false;


    /// <summary>
    /// 初始化方法
    /// 
    /// </summary>
    private void Awake()
    {
        // Options are collected once, in Awake. Children added later are not selectable.
        selectionDict = new Dictionary<string, DRANETECLayoutBase>();
        selectionList = new List<DRANETECLayoutBase>();
        // Nothing is selected yet, so a first SetActive of index 0 is not taken for a repeat.
        curSelectedID = -1;

        // This search also returns this object and grandchildren, and by default skips inactive
        // objects. The parent test below keeps only direct children.
        DRANETECLayoutBase[] arr = this.GetComponentsInChildren<DRANETECLayoutBase>();
        foreach (DRANETECLayoutBase ui in arr)
        {

            if (ui.transform.parent == this.transform)
            {
                //取子，

                if (selectionDict.ContainsKey(ui.name)) { continue; }

                // When two children share a name, only the first found is kept. The list and the
                // dictionary therefore hold the same options, and indices follow discovery order.
                selectionDict[ui.name] = ui;
                selectionList.Add(ui);
            }
        }
    }


    #region 接口选项处理方式

    /// <summary>
    /// 隐藏指定索引内容
    /// 
    /// </summary>
    public void Hide(int idx, Action complete_notify_cb = null)
    {
        // Hide also records the option as current. A later SetActive with the same idx is then
        // skipped unless MultipleMode is on.
        curSelectedID = idx;
        // An idx outside the list throws here, before anything is hidden.
        curSelectedLabel = selectionList[idx].name;
        currentSelected = selectionList[idx];

        // A DRANETECTransition lets the hide run over time and notify on completion; otherwise alpha
        // drops at once and the notify runs right away.
        var transition = selectionList[idx].GetComponent<DRANETECTransition>();
        if (transition != null)
        {
            // The completion callback runs when the transition finishes its hide, not when this
            // method returns.
            transition.Hide(delegate { if (complete_notify_cb != null) { complete_notify_cb(); } });
        }
        else
        {
            selectionList[idx].SetAlpha(0f);
            if (complete_notify_cb != null)
            {
                complete_notify_cb();
            }
        }


    }

    /// <summary>
    /// 隐藏指定标签的内容
    /// 
    /// </summary>
    public void Hide(string label, Action complete_notify_cb = null)
    {
        DRANETECLayoutBase sel = null;
        // For an unknown label nothing changes, but the callback still runs, so callers are never
        // left waiting.
        if (selectionDict.TryGetValue(label, out sel))
        {
            curSelectedLabel = label;
            curSelectedID = selectionList.IndexOf(sel);
            currentSelected = sel;

            var transition = sel.GetComponent<DRANETECTransition>();
            if (transition != null)
            {
                transition.Hide(delegate (int idx) { if (complete_notify_cb != null) { complete_notify_cb(); } });
            }
            else
            {
                sel.SetAlpha(0f);
                if (complete_notify_cb != null)
                {
                    complete_notify_cb();
                }
            }

        }
        else
        {
            if (complete_notify_cb != null)
            {
                complete_notify_cb();
            }
        }
    }

    /// <summary>
    /// 显示指定索引项的内容
    /// 
    /// </summary>
    public void SetActive(int idx, Action complete_notify_cb = null)
    {
        // Example: with option 2 already shown, SetActive(2) does nothing and its callback never
        // runs.
        if ((curSelectedID != idx) || (MultipleMode))
        {
            // The selection fields are updated inside the callback, so they change only after the
            // previous option has finished hiding.
            hideAll(delegate
            {
                curSelectedID = idx;
                curSelectedLabel = selectionList[idx].name;
                currentSelected = selectionList[idx];

                var transition = selectionList[idx].GetComponent<DRANETECTransition>();
                if (transition != null)
                {
                    transition.Show(delegate { if (complete_notify_cb != null) { complete_notify_cb(); } });
                }
                else
                {
                    selectionList[idx].SetAlpha(1f);
                    if (complete_notify_cb != null)
                    {
                        complete_notify_cb();
                    }
                }
            });
        }
    }

    /// <summary>
    /// 显示指定标签的内容
    /// 
    /// </summary>
    public void SetActive(string label, Action complete_notify_cb = null)
    {
        // An unknown label still goes through hideAll, so every option ends up hidden before the
        // callback runs.
        if (curSelectedLabel != label || (MultipleMode))
        {
            hideAll(delegate
            {
                DRANETECLayoutBase sel = null;
                if (selectionDict.TryGetValue(label, out sel))
                {
                    curSelectedLabel = label;
                    curSelectedID = selectionList.IndexOf(sel);
                    currentSelected = sel;

                    var transition = sel.GetComponent<DRANETECTransition>();
                    if (transition != null)
                    {
                        transition.Show(delegate (int idx) { if (complete_notify_cb != null) { complete_notify_cb(); } });
                    }
                    else
                    {
                        sel.SetAlpha(1f);
                        if (complete_notify_cb != null)
                        {
                            complete_notify_cb();
                        }
                    }

                }
                else
                {
                    if (complete_notify_cb != null)
                    {
                        complete_notify_cb();
                    }
                }
            });
        }
    }
    #endregion

    #region 选项状态处理
     
    /// <summary>
    /// 隐藏所有子选项
    /// </summary>
    private void hideAll(Action complete_cb)
    {
        // In MultipleMode nothing is hidden and the show proceeds at once.
        if (MultipleMode)
        {
            complete_cb();
            return;
        }

        // Options other than the current one drop to alpha 0 at once. Only the current option gets
        // its transition.
        foreach (var ui in selectionList)
        {
            if (ui != currentSelected)
            {
                ui.SetAlpha(0f);
            }
        }

        // On the first call nothing has been selected, so the callback runs immediately.
        if (currentSelected != null)
        {
            var transition = currentSelected.GetComponent<DRANETECTransition>();
            if (transition != null)
            {
                transition.Hide(delegate (int idx) { if (complete_cb != null) { complete_cb(); } });
            }
            else
            {
                currentSelected.SetAlpha(0f);
                if (complete_cb != null)
                {
                    complete_cb();
                }
            }
        }
        else
        {
            if (complete_cb != null)
            {
                complete_cb();
            }
        }

    }

    #endregion


}
