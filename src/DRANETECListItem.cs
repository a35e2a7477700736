using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// ListIndex holds the position assigned by DRANETECList.InitItemList.
/// </summary>
public class DRANETECListItem : MonoBehaviour
{
    /// <summary>
    /// 列表控制对象
    /// </summary>
    [SerializeField]
    private DRANETECList listObject;
    /// <summary>
    /// 当前对象的列表索引
    /// </summary>
    public int ListIndex;
}
