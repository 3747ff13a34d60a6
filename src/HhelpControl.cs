/*
 * Shows a reference list with one row per level of each configured kind, giving the combined name,
 * the capacity and the effect name. Show stores the close callback and loads the list through
 * ShowData; OnCloseClick hides the window, then runs the callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;

//器械帮助组件
public class HhelpControl : MonoBehaviour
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
        foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
        {
            foreach (var level in kind.HardwareLevels.Values)
            {
                ShowItem(index, kind, level, ref height);
                ++index;
            }
        }
    }

    //显示列表项
    private void ShowItem(int index, HardwareKind conf, HardwareLevel level_conf, ref float height)
    {
        // Row children: 0 name, 1 capacity, 2 effect; capacity and effect come from the kind, so
        // they repeat across its levels.
        Transform form = ListControl.GetChild(index, "Prefab/HhelpItem");
        Text arcType = form.GetChild(0).GetComponent<Text>();
        Text arcLimit = form.GetChild(1).GetComponent<Text>();
        Text attr = form.GetChild(2).GetComponent<Text>();
        arcType.text = level_conf.name + conf.name;
        // A negative capacity means no limit: -1 shows "不限", while 20 shows "20".
        if(conf.capacity < 0)
            arcLimit.text = "不限";
        else
            arcLimit.text = conf.capacity.ToString();
        attr.text = conf.effect_name;
        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
