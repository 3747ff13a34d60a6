/*
 * Shows a read-only list of student levels with the fee each level pays for the charge passed to
 * Show, plus the choose fee from the current school level's config. Show stores the charge and the
 * close callback, then hands onDataLoad to ListControl. ListControl calls back with a running row
 * index and height, and each row is filled from config and adds its own height. Closing hides the
 * panel and then runs the stored callback, if there is one.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EhelpControl : MonoBehaviour
{
    public ListControl  ListControl;

    private UnityAction _close_event;
    private int         _charge;

    private void Awake()
    {
        _charge         = 0;
        _close_event    = null;
    }

    public void Show(int charge, UnityAction close_event)
    {
        gameObject.SetActive(true);

        _charge         = charge;
        _close_event    = close_event;
        ListControl.LoadData(onDataLoad);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (null != _close_event)
        {
            _close_event.Invoke();
        }
    }

    private void ShowData(ref int index, ref float height)
    {
        // The school config is looked up once by the current school level and reused for every
        // row.
        SchoolLevel school_conf = ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level];
        foreach (StudentLevel stu_conf in ConfManager.Instance.StudentLevels.Values)
        {
            ShowItem(index, stu_conf, school_conf, ref height);
            index++;
        }
    }

    private void onDataLoad(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }

    private void ShowItem(int index, StudentLevel conf, SchoolLevel school_conf, ref float height)
    {
        Transform item      = ListControl.GetChild(index, "Prefab/EhelpItem");
        Text name_text      = item.GetChild(0).GetComponent<Text>();
        Text fee_text       = item.GetChild(1).GetComponent<Text>();
        Text choose_text    = item.GetChild(2).GetComponent<Text>();

        name_text.text      = conf.name;
        // The fee is the charge scaled by the level's percentage: a charge of 500 with a ratio of
        // 80 gives 500 * 80 / 100 = 400.
        fee_text.text       = (_charge * school_conf.charge_ratios[conf.level] / 100).ToString();
        choose_text.text    = school_conf.choose_fees[conf.level].ToString();

        item.gameObject.SetActive(true);

        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }
}
