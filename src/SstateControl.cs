/*
 * Student status panel. Show writes the overall emotion figure, truncated to an int, and lets
 * ListControl fill rows through ShowData. ShowData adds one row for each entry of StudentGrade2s
 * that still has grade info. Each row reads the headcount and per-grade values from StudentInfo,
 * but takes the pressure from config. Closing hides the panel and then runs the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;

/// <summary>
/// 学生状态：在校各年级的人数、压力、素质、心情和学习
/// </summary>
public class SstateControl : MonoBehaviour {
    public Text EmotnText;
    public ListControl ListControl;

    UnityAction _close_event;

    void Awake() {
        _close_event = null;
    }

    /// <summary>
    /// close_event defaults to null, so the panel can be opened with no follow-up action.
    /// </summary>
    public void Show(UnityAction close_event = null) {
        gameObject.SetActive(true);
        _close_event = close_event;
        // The cast truncates toward zero, so 72.9 shows as 72.
        EmotnText.text = ((int)StageManager.Instance.SchoolInfo.StudentInfo.TotalEmotn).ToString();
        ListControl.LoadData(ShowData);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void OnCloseClick() {
        Hide();
        if (null != _close_event) {
            _close_event();
        }
    }

    void ShowData(ref int index, ref float height) {
        StudentInfo info = StageManager.Instance.SchoolInfo.StudentInfo;
        // Rows follow the order of StudentGrade2s. Index advances only for shown rows, so skipped
        // grades leave no gaps.
        foreach (StudentGrade conf in ConfManager.Instance.StudentGrade2s) {
            // 考试结束的年级不再显示
            if (info.GetGradeInfo(conf.grade) == null) {
                continue;
            }
            ShowItem(index, info, conf, ref height);
            index++;
        }
    }

    /// <summary>
    /// 列：年级、人数、压力、素质、心情、学习（素质和学习按全年折算）
    /// </summary>
    void ShowItem(int index, StudentInfo info, StudentGrade conf, ref float height) {
        var form = ListControl.GetChild(index, "Prefab/SstateItem");

        form.GetChild(0).GetComponent<Text>().text = conf.name;
        form.GetChild(1).GetComponent<Text>().text = info.GradeCount(conf.grade).ToString();
        // Pressure is the configured press_point for the grade, not a value computed from
        // students.
        form.GetChild(2).GetComponent<Text>().text = conf.press_point.ToString();
        form.GetChild(3).GetComponent<Text>().text = info.GetValue((int)ValueType.StudentQualt, conf.grade).ToString();
        form.GetChild(4).GetComponent<Text>().text = info.GetValue((int)ValueType.StudentEmotn, conf.grade).ToString();
        form.GetChild(5).GetComponent<Text>().text = info.GetValue((int)ValueType.StudentStudy, conf.grade).ToString();

        form.gameObject.SetActive(true);
        // Each row's height is added to the running total passed back by reference.
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
