/*
 * Shows the achievement tally panel. Show activates it, stores an optional close callback and asks
 * the ListControl to load rows through OnListLoad, which forwards to ShowData. ShowData walks
 * fixed categories in order: one headline count, then each configured university, medal, story and
 * test entry. It adds a numbered row for every nonzero total, and shows PromptText in place of the
 * list when nothing was added. OnCloseClick hides the panel before invoking the stored callback.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AchieveControl : MonoBehaviour
{
    public Text PromptText;

    public ListControl ListControl;

    /// <summary>
    /// Replaced by each Show call, not accumulated; while null, closing notifies no one.
    /// </summary>
    private UnityAction _close_event;

    void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ListControl.LoadData(OnListLoad);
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

    /// <summary>
    /// index is the next free row slot and height the running total of row heights. Both are shared
    /// with the ListControl by ref, so rows continue from whatever index it passes in.
    /// </summary>
    void ShowData(ref int index, ref float height)
    {
        // Remembered so the end of the method can tell whether this pass added any row.
        int old_index = index;
        HeadMaster.Data.SchoolInfo school_info = StageManager.Instance.SchoolInfo;

        int count = school_info.StudentInfo.GetTotalFirst(-1);
        if (count > 0)
        {
            ShowItem(index, "高考状元", count, ref height);
            ++index;
        }

        foreach (StudentUniv univ in ConfManager.Instance.StudentUnivs.Values)
        {
            count = school_info.StudentInfo.GetTotalUniv(univ.id, -1);
            if (count > 0)
            {
                ShowItem(index, univ.name, count, ref height);
                ++index;
            }
        }

        foreach (StudentMedal medal in ConfManager.Instance.StudentMedals.Values)
        {
            count = school_info.StudentInfo.MedalData.GetCount(medal.id);
            if (count > 0)
            {
                ShowItem(index, medal.name, count, ref height);
                ++index;
            }
        }

        foreach (StudentStory story in ConfManager.Instance.StudentStorys.Values)
        {
            // Stories only count as present or absent, so a found story always shows a count of 1.
            if (school_info.StudentInfo.StoryData.IsExist(story.id))
            {
                ShowItem(index, story.name, 1, ref height);
                ++index;
            }
        }

        foreach (StudentCtest ctest in ConfManager.Instance.StudentCtests.Values)
        {
            count = school_info.StudentInfo.GetTotalCtest(ctest.id, -1);
            if (count > 0)
            {
                // The row label joins the two configured text fields with no separator between
                // them.
                ShowItem(index, ctest.name + ctest.vice, count, ref height);
                ++index;
            }
        }

        // Example: if every total is zero, index is unchanged, the list is hidden and the
        // empty-state prompt is shown instead.
        if (old_index == index)
        {
            ListControl.gameObject.SetActive(false);
            PromptText.gameObject.SetActive(true);
        }
        else
        {
            ListControl.gameObject.SetActive(true);
            PromptText.gameObject.SetActive(false);
        }
    }

    void ShowItem(int index, string name, int count, ref float height)
    {
        Transform item = ListControl.GetChild(index, "Prefab/AchieveItem");
        // Rows are numbered from 1, so slot 0 shows "1".
        item.GetChild(0).GetComponent<Text>().text = (index + 1).ToString();
        item.GetChild(1).GetComponent<Text>().text = name;
        item.GetChild(2).GetComponent<Text>().text = count.ToString();
        item.gameObject.SetActive(true);

        // Adds this row's RectTransform sizeDelta.y to the running total handed back to the list
        // by ref.
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnListLoad(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
