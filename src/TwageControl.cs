/*
 * Displays a panel of teacher counts and wages: a summary row first, then one row per configured
 * teacher level that has at least one teacher. Show activates the panel, stores the close callback
 * and hands ShowData to ListControl.LoadData, which drives row filling through the index and
 * height references. Closing hides the panel, then invokes the stored callback.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TwageControl : MonoBehaviour
{
    public ListControl ListControl;

    private UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);

        _close_event = close_event;

        ListControl.LoadData(ShowData);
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
    /// Writes rows from the passed index onward, advancing index once per row, while ShowItem adds
    /// each row's height to height.
    /// </summary>
    private void ShowData(ref int index, ref float height)
    {
        SchoolInfo school = StageManager.Instance.SchoolInfo;

        ShowItem(index, "总计", school.TeacherInfo.TotalCount, school.TeacherInfo.TotalWage(), ref height);
        index++;

        foreach (TeacherLevel level in ConfManager.Instance.TeacherLevels.Values)
        {
            int count = school.TeacherInfo.LevelCount(level.level);
            // Levels with no teachers get no row, so row indices stay contiguous.
            if (count > 0)
            {
                // The row's wage is count times the level's configured wage, e.g. 3 teachers at
                // 200 gives 600.
                ShowItem(index, level.name, count, count * level.wage, ref height);
                index++;
            }
        }
    }

    private void ShowItem(int index, string name, int count, int wage, ref float height)
    {
        Transform item = ListControl.GetChild(index, "Prefab/TwageItem");

        // Child slots 0, 1 and 2 of the row hold the name, count and formatted wage texts.
        item.GetChild(0).GetComponent<Text>().text = name;
        item.GetChild(1).GetComponent<Text>().text = count.ToString();
        item.GetChild(2).GetComponent<Text>().text = CommonTool.ValueToCStr(wage);

        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }
}
