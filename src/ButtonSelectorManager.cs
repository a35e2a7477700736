/*
 * Keeps controllers grouped by their GroupID and decides which one in each group is active.
 * Registering or unregistering a controller marks its group for refresh. The next Update then
 * deactivates the whole group and reactivates the selector last granted through RequestActive if
 * it is still registered, or else the first one flagged ActiveByDefault. RequestActive switches a
 * group at once and remembers the choice, unless SetEnable has disabled that group or the
 * controller reports itself out of focus. SetEnable and the SetFocus overloads control which
 * groups take part and pass focus down to the controllers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class ButtonSelectorManager : SingletonNode<ButtonSelectorManager>
{
    /// <summary>
    /// Holds each group's controllers in registration order, and that order decides which
    /// ActiveByDefault controller wins a refresh.
    /// </summary>
    Dictionary<string, List<DRANETECButtonSelectorController>> layoutDict;
    Dictionary<string, bool> needRefreshFlag;
    Dictionary<string, DRANETECButtonSelectorController> lastActiveSelector;
    List<string> disableGroups;

    public ButtonSelectorManager()
    {
    }

    void Awake()
    {
        // All four collections are created here, so registering before Awake runs would throw on a
        // null dictionary.
        disableGroups = new List<string>();
        lastActiveSelector = new Dictionary<string, DRANETECButtonSelectorController>();
        layoutDict = new Dictionary<string, List<DRANETECButtonSelectorController>>();
        needRefreshFlag = new Dictionary<string, bool>();
    }

    public void RegisterSelector(DRANETECButtonSelectorController cur_controller)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Name:{3}",
            DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, cur_controller.name));

        List<DRANETECButtonSelectorController> cur_group = getSelectorGroup(cur_controller.GroupID);
        if (cur_group == null)
        {
            cur_group = new List<DRANETECButtonSelectorController>();
            layoutDict[cur_controller.GroupID] = cur_group;
        }
        // Registering the same controller twice leaves the list unchanged and does not trigger
        // another refresh.
        if (!cur_group.Contains(cur_controller))
        {
            cur_group.Add(cur_controller);
            needRefreshFlag[cur_controller.GroupID] = true;
        }
    }

    public void UnregisterSelector(DRANETECButtonSelectorController cur_controller)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Name:{3}",
            DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, cur_controller.name));

        List<DRANETECButtonSelectorController> cur_group = getSelectorGroup(cur_controller.GroupID);
        if (cur_group != null)
        {
            // The flag is set even if the controller was not in the list, and an emptied group
            // keeps its key in layoutDict.
            cur_group.Remove(cur_controller);
            needRefreshFlag[cur_controller.GroupID] = true;
        }
    }

    void Update()
    {
        foreach (KeyValuePair<string, bool> kvp in needRefreshFlag)
        {
            if (kvp.Value == true)
            {
                HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Refreshing Default Pointer Key:{3}",
                    DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name,
                    kvp.Key));

                List<DRANETECButtonSelectorController> actives_group = getSelectorGroup(kvp.Key);
                if (actives_group != null)
                {
                    DeactiveAll(actives_group);

                    DRANETECButtonSelectorController last_controller = null;
                    // TryGetValue leaves last_controller null when no request has been granted in
                    // this group, which sends control to the default search below.
                    if (lastActiveSelector.TryGetValue(kvp.Key, out last_controller) && actives_group.Contains(last_controller))
                    {
                        last_controller.SetActive();
                    }
                    // A remembered selector that was unregistered falls back to the default too.
                    if (last_controller == null || !actives_group.Contains(last_controller))
                    {
                        // Only the first ActiveByDefault controller in list order is activated; if
                        // none is flagged, the group stays fully deactivated.
                        foreach (DRANETECButtonSelectorController ctr in actives_group)
                        {
                            if (ctr.ActiveByDefault)
                            {
                                ctr.SetActive();
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Flags are dropped after one pass, so each group refreshes at most once per Update until
        // something marks it again.
        needRefreshFlag.Clear();
    }

    List<DRANETECButtonSelectorController> getSelectorGroup(string group_name)
    {
        List<DRANETECButtonSelectorController> list = null;
        if (layoutDict.TryGetValue(group_name, out list))
        {
            return list;
        }

        return null;
    }

    public void RequestActive(DRANETECButtonSelectorController reporter)
    {
        // Requests from disabled groups or unfocused controllers are ignored without changing the
        // remembered selector.
        if (disableGroups.Contains(reporter.GroupID) || reporter.IsOutOfFocus())
            return;

        DeactiveAll(reporter.GroupID);
        reporter.SetActive();
        lastActiveSelector[reporter.GroupID] = reporter;
    }

    void DeactiveAll(string group_id)
    {
        List<DRANETECButtonSelectorController> list = getSelectorGroup(group_id);
        if (list == null)
            return;

        DeactiveAll(list);
    }

    void DeactiveAll(List<DRANETECButtonSelectorController> list)
    {
        for (int x = 0; x < list.Count; ++x)
            list[x].SetDeactive();
    }

    /// <summary>
    /// Passing null re-enables and refocuses every known group. Otherwise only the listed groups
    /// are focused and refreshed, and the rest are disabled and unfocused. For groups A and B with
    /// the list ["A"], B stops accepting RequestActive while A is rebuilt on the next Update. The
    /// disabled list is rebuilt from scratch each call, and groups registered later are not in it.
    /// </summary>
    public void SetEnable(List<string> group_id_list = null)
    {
        disableGroups.Clear();

        foreach (KeyValuePair<string, List<DRANETECButtonSelectorController>> kvp in layoutDict)
        {
            if (group_id_list == null)
            {
                SetFocus(kvp.Key, true);
                needRefreshFlag[kvp.Key] = true;
                continue;
            }

            if (group_id_list.Contains(kvp.Key) == false)
            {
                disableGroups.Add(kvp.Key);
                SetFocus(kvp.Key, false);
                continue;
            }

            SetFocus(kvp.Key, true);
            needRefreshFlag[kvp.Key] = true;
        }
    }

    /// <summary>
    /// With the default false, this unfocuses every registered controller without touching the
    /// disabled list or the refresh flags.
    /// </summary>
    public void SetFocus(bool val = false)
    {
        foreach (KeyValuePair<string, List<DRANETECButtonSelectorController>> kvp in layoutDict)
        {
            foreach (DRANETECButtonSelectorController ctr in kvp.Value)
            {
                ctr.SetFocus(val);
            }
        }
    }

    /// <summary>
    /// An unknown group key does nothing.
    /// </summary>
    public void SetFocus(string key, bool val = false)
    {
        List<DRANETECButtonSelectorController> ctr_list = null;
        if (layoutDict.TryGetValue(key, out ctr_list))
        {
            foreach (DRANETECButtonSelectorController ctr in ctr_list)
            {
                ctr.SetFocus(val);
            }
        }
    }
}
