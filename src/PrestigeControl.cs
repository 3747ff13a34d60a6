/*
 * Lists the school's prestige for each kind, with one row for every PrestigeRadios config entry in
 * config order. The radio and max columns come from config, and the count column comes from
 * SchoolInfo.GetPrestige. Show stores the close callback and passes LoadPrestigeItems to
 * ListControl.LoadData. ShowData and ShowItem then advance the shared index and add each row's
 * height.
 */
using UnityEngine;
using HeadMaster.Conf;
using UnityEngine.UI;

public class PrestigeControl : MonoBehaviour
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

        ListControl.LoadData(LoadPrestigeItems);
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

        foreach (var conf in ConfManager.Instance.PrestigeRadios)
        {
            // Every config entry gets a row, even when its prestige is zero.
            count = si.GetPrestige(conf.kind);
            ShowItem(index, conf, count, ref height);
            ++index;
        }
    }

    private void ShowItem(int index, PrestigeRadio conf, int count, ref float height)
    {
        // Child slots 0 to 3 of the PrestigeItem row are read in the order name, radio, current
        // count and max.
        var t = ListControl.GetChild(index, "Prefab/PrestigeItem");

        var type_text = t.GetChild(0).GetComponent<Text>();
        var radio_text = t.GetChild(1).GetComponent<Text>();
        var count_text = t.GetChild(2).GetComponent<Text>();
        var max_text = t.GetChild(3).GetComponent<Text>();
        type_text.text = conf.name;
        radio_text.text = conf.radio.ToString();
        count_text.text = count.ToString();
        max_text.text = conf.max.ToString();
        

        t.gameObject.SetActive(true);
        // Each row adds its RectTransform height to the running total.
        height += t.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void LoadPrestigeItems(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
