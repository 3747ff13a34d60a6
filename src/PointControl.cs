/*
 * Lists the school's score for each kind, with one row for every PrestigeRadios config entry in
 * config order and the value from SchoolInfo.GetScore. Show stores the close callback and passes
 * LoadPointItems to ListControl.LoadData. ShowData then writes each row and advances the shared
 * index and height.
 */
using UnityEngine;
using HeadMaster.Conf;
using UnityEngine.UI;

public class PointControl : MonoBehaviour
{
    public ListControl ListControl;

    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;

        ListControl.LoadData(LoadPointItems);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (_close_event != null)
        {
            _close_event();
        }
    }

    private void ShowData(ref int index, ref float height)
    {
        int count;
        var si = StageManager.Instance.SchoolInfo;

        // Every config entry gets a row, even when its score is zero.
        foreach (var conf in ConfManager.Instance.PrestigeRadios)
        {
            count = si.GetScore(conf.kind);
            ShowItem(index, conf, count, ref height);
            ++index;
        }
    }

    private void ShowItem(int index, PrestigeRadio conf, int count, ref float height)
    {
        var t = ListControl.GetChild(index, "Prefab/PointItem");

        var name_text = t.GetChild(0).GetComponent<Text>();
        var count_text = t.GetChild(1).GetComponent<Text>();
        name_text.text = conf.name;
        count_text.text = count.ToString();


        t.gameObject.SetActive(true);
        // Each row adds its RectTransform height to the running total that is handed back through
        // the ref parameter.
        height += t.GetComponent<RectTransform>().sizeDelta.y;
    }
    private void LoadPointItems(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
