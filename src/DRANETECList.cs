/*
 * Builds a grid of copies of a prefab item under this object. InitItemList first destroys the
 * items it built before. Then, for each index below ListCount, it adds a prefab child, places it
 * at the current row and column, records its index, and passes it to the caller's callback to fill
 * in. It then advances the row and column counters according to fillDirection. listItems holds the
 * built items; GetIndex searches it and the next InitItemList destroys them. With isCentering, the
 * list object itself is moved horizontally so the grid width is centered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValraDor.ProjectG.ClientCore;
using UnityEngine;

/// <summary>
/// 用来产生并维护1个列表子内容 (使用示意图)DRANETECList_1
/// </summary>
public class DRANETECList : MonoBehaviour
{
    /// <summary>
    /// 填充方式(使用示意图)DRANETECList_2
    /// </summary>
    public enum FillDirectionEnum
    {
        /// <summary>
        /// 水平优先（从左至右超过列数，从上至下添加，“横向依次排开”）
        /// </summary>
        HORIZONTAL_RIGHT_TO_DOWN,
        /// <summary>
        /// 垂直优先（从上至下超过行数，从左至右添加，“纵向（竖着）依次排开”）
        /// </summary>
        VERTICAL_DOWN_TO_RIGHT,
    }

    /// <summary>
    /// 列表项目样式
    /// </summary>
    [SerializeField]
    private DRANETECListItem ListItemPrefabs;
    /// <summary>
    /// 列表项目控件集合
    /// </summary>
    private List<DRANETECListItem> listItems;

    /// <summary>
    /// 列表元素总数
    /// </summary>
    public int ListCount;

    /// <summary>
    /// 列表子元素宽度
    /// </summary>
    [SerializeField]
    private float ItemWidth;
    /// <summary>
    /// 列表子元素高度
    /// </summary>
    [SerializeField]
    private float ItemHeight;
    /// <summary>
    /// 行间距
    /// </summary>
    [SerializeField]
    private float rowSpace;
    /// <summary>
    /// 列间距
    /// </summary>
    [SerializeField]
    private float columnSpace;
    /// <summary>
    /// 列数(填充方式： 水平优先)
    /// </summary>
    [SerializeField]
    private int columnCount;
    /// <summary>
    /// 行数目(填充方式： 垂直优先)
    /// </summary>
    [SerializeField]
    private int rowCount;
    /// <summary>
    /// 填充方式
    /// </summary>
    [SerializeField]
    private FillDirectionEnum fillDirection;
    /// <summary>
    /// 是否整体居中
    /// </summary>
    [SerializeField]
    private bool isCentering;

    /// <summary>
    /// listItems is created only here, so InitItemList and GetIndex rely on Awake having run first.
    /// </summary>
    private void Awake()
    {
        listItems = new List<DRANETECListItem>();
    }

    private void Update()
    {

    }

    #region 基础接口

    /// <summary>
    /// 初始化列表项
    /// </summary>
    /// <param name="item_init_cb">子项进行描述时回调方法 (类似GetView)</param>
    public void InitItemList(Action<int, DRANETECListItem> item_init_cb)
    {
        destroyListItems();
        //首次清空所有Item

        GameObject item;
        int row_counter = 0;
        int col_counter = 0;

        HelperTools.DebugLog(String.Format("{0} :p[{1}::{2}]rowCount:{3} colCount:{4}", DateTime.UtcNow, this.GetType().Name,
            MethodInfo.GetCurrentMethod().Name, rowCount, columnCount));
        for (int i = 0; i < ListCount; ++i)
        {
            item = NGUITools.AddChild(this.gameObject, ListItemPrefabs.gameObject);

            Vector3 pos = Vector3.zero;
            // Cell origin: columns step right and rows step downward. For example, ItemWidth 100
            // and columnSpace 10 put column 2 at x 220. ItemHeight 50 and rowSpace 5 put row 1 at
            // y -55.
            pos.x = col_counter * (ItemWidth + columnSpace);
            pos.y = row_counter * (-(ItemHeight + rowSpace));
            item.transform.localPosition = pos;

            HelperTools.DebugLog(String.Format("{0} :p[{1}::{2}]idx:{3} pos:{4}", DateTime.UtcNow, this.GetType().Name,
            MethodInfo.GetCurrentMethod().Name, i, pos.ToString()));
            item.name = "Item_" + i.ToString();
            var itm = item.GetComponent<DRANETECListItem>();
            // ListIndex is set before the callback runs, so the callback can read it.
            itm.ListIndex = i;

            listItems.Add(itm);

            // The callback runs before the item is activated and before depths are rebased.
            item_init_cb(i, itm);
            item.SetActive(true);

            // A base of 0 adds nothing, so each widget keeps the depth set on the prefab.
            rebaseDepthLayer(0, item);

            switch (fillDirection)
            {
                case FillDirectionEnum.HORIZONTAL_RIGHT_TO_DOWN:
                    // With columnCount 3, columns go 0, 1, 2 and then wrap, so indices 0 to 2 fill
                    // row 0 and 3 to 5 fill row 1. A columnCount of 1 or less puts every item on a
                    // new row.
                    if (col_counter >= columnCount - 1)
                    {
                        col_counter = 0;
                        row_counter++;
                    }
                    else
                    {
                        col_counter++;
                    }
                    break;
                case FillDirectionEnum.VERTICAL_DOWN_TO_RIGHT:
                    // Same wrapping down columns. With rowCount 2, indices 0 and 1 fill column 0
                    // and 2 and 3 fill column 1.
                    if (row_counter >= rowCount - 1)
                    {
                        row_counter = 0;
                        col_counter++;
                    }
                    else
                    {
                        row_counter++;
                    }
                    break;
            }


        }//end of for-loop


        // Only x is replaced, and it is replaced rather than added to, so repeated calls do not
        // drift. y and z keep their current values.
        if (isCentering)
        {
            Vector3 pos = this.transform.localPosition;
            switch (fillDirection)
            {
                case FillDirectionEnum.HORIZONTAL_RIGHT_TO_DOWN:
                    // With columnCount 3, ItemWidth 100 and columnSpace 10, x becomes -3*110/2 + 5
                    // = -160. This uses the configured column count, not the number of items
                    // actually built.
                    pos.x = -columnCount * (ItemWidth + columnSpace) / 2 + columnSpace / 2;
                    break;
                case FillDirectionEnum.VERTICAL_DOWN_TO_RIGHT:
                    // The ceiling gives the number of columns actually used. With ListCount 7 and
                    // rowCount 3 that is 3 columns, so x becomes -3*110/2 + 5 = -160 for the
                    // widths above.
                    pos.x = -(Mathf.Ceil((float)ListCount / rowCount) * (ItemWidth + columnSpace)) / 2 + columnSpace / 2;
                    break;
            }

            this.transform.localPosition = pos;
        }

    }

    /// <summary>
    /// 获取某一个item的index (For item GetView 进行相应处理使用)
    /// </summary>
    public int GetIndex(DRANETECListItem cur_list_item)
    {
        if (cur_list_item == null) { return -1; }

        // An item not built by this list, or already destroyed by a rebuild, gives -1.
        return listItems.IndexOf(cur_list_item);
    }



    #endregion

    #region Helper Funtions

    /// <summary>
    /// 重设当前UIWidgets图层
    /// </summary>
    /// <param name="base_depth">图层值</param>
    /// <param name="target">目标物体</param>
    private void rebaseDepthLayer(int base_depth, GameObject target)
    {
        UIWidget[] arr = target.GetComponentsInChildren<UIWidget>();
        foreach (var widget in arr)
        {
            // Every UIWidget under target is shifted, including nested ones.
            widget.depth += base_depth;
        }
    }

    /// <summary>
    /// 销毁当前List 内item列表
    /// </summary>
    private void destroyListItems()
    {
        foreach (var item in listItems)
        {
            // Deactivated first so the item vanishes at once, because Unity's Destroy only takes
            // effect later in the frame.
            item.gameObject.SetActive(false);
            GameObject.Destroy(item.gameObject);
        }

        listItems.Clear();
    }

    #endregion


}
