/*
 * Shows maintenance costs: a total row first, then one row for each kind and level that currently
 * has items, with fee = count × keep_cost. Show stores the close callback and loads the list;
 * OnCloseClick hides the window, then runs the callback if set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

//建筑维护费用
public class HkeepControl : MonoBehaviour
{
    public ListControl ListControl;
    private UnityAction _close_event;


    private void Awake()
    {
        _close_event = null;
    }

    //显示数据
    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ListControl.LoadData(ShowData);
    }

    //隐藏数据
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    //处理关闭被点击
    public void OnCloseClick()
    {
        Hide();
        if (null != _close_event)
            _close_event();
    }

    //显示列表数据
    private void ShowData(ref int index, ref float height)
    {
        int count;
        SchoolInfo info = StageManager.Instance.SchoolInfo;
        // The total row takes its count and fee straight from HardwareInfo rather than summing the
        // rows below.
        ShowItem(index, "总计", info.HardwareInfo.GetTotalCount(), info.HardwareInfo.GetKeepFee(), ref height);
        ++index;
        foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
        {
            foreach (var level in kind.HardwareLevels.Values)
            {
                // Levels with zero counted items get no row; for example 3 items with keep_cost
                // 150 show a fee of 450.
                count = info.HardwareInfo.GetHardwareCount(level.kind, level.level, false);
                if(count > 0)
                {
                    ShowItem(index, level.name + kind.name, count, count * level.keep_cost, ref height);
                    ++index;
                }
            }
        }
    }

    //显示列表项
    private void ShowItem(int index, string name, int count, int fee, ref float height)
    {
        Transform form = ListControl.GetChild(index, "Prefab/HkeepItem");
        form.GetChild(0).GetComponent<Text>().text = name;
        form.GetChild(1).GetComponent<Text>().text = count.ToString();
        // The fee goes through CommonTool.ValueToCStr for display, as the other money values do.
        form.GetChild(2).GetComponent<Text>().text = CommonTool.ValueToCStr(fee);
        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
