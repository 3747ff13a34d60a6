/*
 * Shows a panel of past years' results taken from the student history dictionary, with one row for
 * each year whose total is above zero. Show turns the panel on, stores the close callback and
 * hands LoadPastItems to ListControl.LoadData. That call reaches ShowItem through ShowData; each
 * written row increments the shared index and adds its height to the running height. OnCloseClick
 * hides the panel and then invokes the stored callback.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.UI;

public class PastControl : MonoBehaviour
{
    public Text PromptText;
    public ListControl ListControl;

    /// <summary>
    /// Set by each Show call and invoked after hiding; when it is null, closing only hides the
    /// panel.
    /// </summary>
    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;

        ListControl.LoadData(LoadPastItems);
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
        var his_dict = StageManager.Instance.SchoolInfo.StudentInfo.HisDict;
        if (his_dict.Count > 0)
        {
            ListControl.gameObject.SetActive(true);
            PromptText.gameObject.SetActive(false);
            // Years run from CurrentYear - 3 down to 1, so the newest listed year comes first; for
            // example, CurrentYear 10 visits 7, 6, …, 1. Years that are missing or have TotalCount
            // 0 are skipped and use no index.
            for (int i = StageManager.Instance.TimeManager.CurrentYear - 3; i >= 1; i--)
            {
                if (his_dict.ContainsKey(i) && his_dict[i].TotalCount > 0)
                {
                    ShowItem(index, i, his_dict[i], ref height);
                    ++index;
                }
            }
        }
        else
        {
            ListControl.gameObject.SetActive(false);
            PromptText.gameObject.SetActive(true);
        }
    }

    private void ShowItem(int index, int year, HeadMaster.Data.GradeInfo info, ref float height)
    {
        // Child slots 0 to 4 of the PastItem row are read in the order year, bk, yb, zb and rank.
        var t = ListControl.GetChild(index, "Prefab/PastItem");

        var year_text = t.GetChild(0).GetComponent<Text>();
        var bk_text = t.GetChild(1).GetComponent<Text>();
        var yb_text = t.GetChild(2).GetComponent<Text>();
        var zb_text = t.GetChild(3).GetComponent<Text>();
        var rank_text = t.GetChild(4).GetComponent<Text>();

        var total = info.TotalCount;
        int bk_count = 0;
        int yb_count = 0;
        int zb_count = 0;
        // Each admit entry adds its level's admit count to every column whose flag is non-zero, so
        // one level can count toward several columns.
        foreach (var rg in ConfManager.Instance.StudentAdmits)
        {
            int count = info.HTestData.GetAdmit(rg.level);
            if (rg.is_benke != 0)
            {
                bk_count += count;
            }
            if (rg.is_yiben != 0)
            {
                yb_count += count;
            }
            if (rg.is_zhongben != 0)
            {
                zb_count += count;
            }
        }

        year_text.text = year.ToString();
        // Shown as a percentage with two decimals; for example, bk_count 30 of total 120 gives
        // "25.00". The caller only passes years whose TotalCount is above zero.
        bk_text.text = string.Format("{0:F2}", bk_count * 100.0 / total);
        yb_text.text = string.Format("{0:F2}", yb_count * 100.0 / total);
        zb_text.text = string.Format("{0:F2}", zb_count * 100.0 / total);
        // The rank column shows ScoreRank[0] only when First is set, and shows "--" otherwise.
        if (info.HTestData.First)
        {
            rank_text.text = info.HTestData.ScoreRank[0].ToString();
        }
        else
        {
            rank_text.text = "--";
        }
        t.gameObject.SetActive(true);
        height += t.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void LoadPastItems(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
