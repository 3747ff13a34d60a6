/*
 * Lets the player share out a fixed number of course slots among teaching subjects for one grade,
 * tracking the remaining slots and a running student-pressure total. ShowData resets the totals
 * from the TotalCourse parameter, then SetItem builds one row per listed subject. Each row's count
 * starts from the subject's minimum or from the grade's saved schedule and is taken from the
 * remaining pool. Plus and minus buttons move one slot at a time between the pool and a subject
 * and adjust pressure by that subject's StudentPress effect. Confirm saves the counts only when no
 * slots are left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CourseControl : MonoBehaviour {
    public Text TitleText = null;
    public Text OverplusText = null;
    public Text PressureText = null;
    public Text PromptText = null;
    public ListControl ListControl = null;

    /// <summary>
    /// _overplus holds the unassigned slots and _course_dict maps subject id to slot count for the
    /// list now shown.
    /// </summary>
    private int _grade = 0;
    private int _overplus = 0;
    private float _pressure = 0;
    private UnityAction _close_event = null;
    private Dictionary<int, int> _course_dict = null;

    void Awake() {
        _grade = 0;
        _overplus = 0;
        _pressure = 0;
        _close_event = null;
        _course_dict = new Dictionary<int, int>();
    }

    public void Show(int grade, UnityAction close_event) {
        gameObject.SetActive(true);
        _grade = grade;
        _close_event = close_event;

        TitleText.text = HeadMaster.Conf.ConfManager.Instance.StudentGrades[grade].name + "课程安排";
        ListControl.LoadData(delegate(ref int index, ref float height) {
            ShowData(false, ref index, ref height);
        });
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void OnConfirmClick() {
        // Confirm needs zero remaining slots; on refusal the panel stays open and nothing is
        // saved.
        if (_overplus > 0) {
            ShowTip("还有剩余课程没有分配！");
            return;
        }

        Hide();
        // The panel is hidden before the save and before the callback runs.
        StageManager.Instance.SchoolInfo.CourseInfo.SetCourse(_grade, _course_dict);
        if (_close_event != null) {
            _close_event.Invoke();
        }
    }

    public void OnReferClick() {
        // Refer rebuilds the list with counts copied from this grade's stored schedule, and only
        // when one exists.
        if (!StageManager.Instance.SchoolInfo.CourseInfo.HasExist(_grade)) {
            ShowTip("没有可以参考的对象！");
            return;
        }

        ListControl.LoadData(delegate(ref int index, ref float height) {
            ShowData(true, ref index, ref height);
        });
    }

    protected void OnIncreseClick(int subject, Text text) {
        // For example, with 1 slot left an increase takes it to 0 and adds one pressure step; a
        // second press shows the tip and changes nothing.
        if (_overplus == 0) {
            ShowTip("没有剩余课程了！");
            return;
        }

        float pressure = HeadMaster.Conf.ConfManager.Instance.TeachSubjects[subject].GetEffect((int)HeadMaster.Conf.EffectType.StudentPress);
        ChangeOverplus(-1);
        ChangePressure(pressure);
        _course_dict[subject] += 1;
        text.text = _course_dict[subject].ToString();
    }

    protected void OnDecreseClick(int subject, Text text) {
        // A count cannot go below less_count: with less_count 2 and count 2 the decrease is
        // refused; with count 3 it returns to 2 and gives one slot back.
        if (HeadMaster.Conf.ConfManager.Instance.TeachSubjects[subject].less_count >= _course_dict[subject]) {
            ShowTip("不能低于默认最少课程数！");
            return;
        }

        float pressure = HeadMaster.Conf.ConfManager.Instance.TeachSubjects[subject].GetEffect((int)HeadMaster.Conf.EffectType.StudentPress);
        ChangeOverplus(1);
        ChangePressure(-pressure);
        _course_dict[subject] -= 1;
        text.text = _course_dict[subject].ToString();
    }

    protected void ChangeOverplus(int count) {
        _overplus += count;
        OverplusText.text = _overplus.ToString();
    }

    protected void ChangePressure(float value) {
        _pressure += value;
        // Shown pressure is cut toward zero, e.g. 7.9 shows "7".
        PressureText.text = ((int)_pressure).ToString();
    }

    protected void ResetData() {
        // Every rebuild starts from the full TotalCourse pool, zero pressure and no counts.
        _overplus = HeadMaster.Conf.ConfManager.Instance.SchoolParams["TotalCourse"];
        _pressure = 0;
        _course_dict.Clear();
    }

    protected void ShowData(bool flag, ref int index, ref float height) {
        ResetData();

        foreach (var conf in HeadMaster.Conf.ConfManager.Instance.TeachSubjects.Values) {
            // Subjects with must 0 are listed only if TeacherInfo.SubjectCount is above zero for
            // them; subjects with a nonzero must always appear.
            if (conf.must == 0 && StageManager.Instance.SchoolInfo.TeacherInfo.SubjectCount(conf.id) <= 0) continue;

            SetItem(index, conf, flag, ref height);
            ++index;
        }

        // Labels are written once, after every row has taken its starting count from the pool.
        OverplusText.text = _overplus.ToString();
        PressureText.text = ((int)_pressure).ToString();
    }

    protected void SetItem(int index, HeadMaster.Conf.TeachSubject conf, bool flag, ref float height) {
        Transform obj = ListControl.GetChild(index, "Prefab/CourseItem");
        Text name = obj.GetChild(0).GetComponent<Text>();
        Text count = obj.GetChild(1).GetComponent<Text>();
        Button incre = obj.GetChild(2).GetComponent<Button>();
        Button decre = obj.GetChild(3).GetComponent<Button>();
        name.text = conf.name;

        int def_count = 0;
        // flag true seeds from the saved schedule, false from the minimum; e.g. TotalCourse 30 and
        // three subjects with less_count 4 leave 18 slots.
        if (flag) {
            def_count = StageManager.Instance.SchoolInfo.CourseInfo.GetCourse(_grade, conf.id);
        }
        else {
            def_count = conf.less_count;
        }

        _overplus -= def_count;
        _course_dict[conf.id] = def_count;
        _pressure += def_count * conf.GetEffect((int)HeadMaster.Conf.EffectType.StudentPress);
        count.text = def_count.ToString();
        // Rows are reused, so old listeners go first to stop one click running several handlers.
        incre.onClick.RemoveAllListeners();
        decre.onClick.RemoveAllListeners();
        incre.onClick.AddListener(delegate() {
            // Each closure captures this row's conf and count text, so a click updates only its
            // own row's label.
            OnIncreseClick(conf.id, count);
        });
        decre.onClick.AddListener(delegate() {
            OnDecreseClick(conf.id, count);
        });

        obj.gameObject.SetActive(true);
        height += obj.GetComponent<RectTransform>().sizeDelta.y;
    }

    protected void ShowTip(string text) {
        PromptText.text = text;
        // The tip stays visible; nothing in this class hides it again.
        PromptText.gameObject.SetActive(true);
    }
}
