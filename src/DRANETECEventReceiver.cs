using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// CG UI 事件接收器
/// </summary>
public class DRANETECEventReceiver : MonoBehaviour
{
    /// <summary>
    /// 默认控制器
    /// </summary>
    [SerializeField]
    protected DRANETECController DefaultController;

    /// <summary>
    /// 接收派发的事件
    /// </summary>
    /// <param name="key">事件标识</param>
    /// <param name="data">事件数据</param>
    /// <param name="args">附加参数</param>
    public virtual void ReceivedEvent(string key, object data, params object[] args)
    { }
}
