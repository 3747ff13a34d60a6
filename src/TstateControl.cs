/*
 * Shows each teaching subject's staffing: the total teacher count, the SubjectTeachCount value,
 * the course's expected figure and a status word. The status word compares the gap between the
 * last two values against a configured limit.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class TstateControl : MonoBehaviour {
    public ListControl ListControl;
    UnityEngine.Events.UnityAction _close_event = null;

    void Awake() {
        _close_event = null;
    }

    /// <summary>
    /// The default of null lets callers such as TdetailControl's prompt open this screen without a
    /// close callback.
    /// </summary>
    public void Show(UnityEngine.Events.UnityAction close_event = null) {
        gameObject.SetActive(true);
        _close_event = close_event;
        ListControl.LoadData(delegate (ref int index, ref float height) {
            ShowData(ref index, ref height);
        });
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
        foreach (TeachSubject item in ConfManager.Instance.TeachSubjects.Values) {
            ShowItem(index, item, ref height);
            index++;
        }
    }

    void ShowItem(int index, TeachSubject conf, ref float height) {
        SchoolInfo si = StageManager.Instance.SchoolInfo;
        int count = si.TeacherInfo.SubjectTeachCount(conf.id);
        int expect = si.CourseInfo.CourseExpect(conf.id);

        var form = ListControl.GetChild(index, "Prefab/TstateItem");

        form.GetChild(0).GetComponent<Text>().text = conf.name;
        form.GetChild(1).GetComponent<Text>().text = si.TeacherInfo.SubjectCount(conf.id).ToString();
        form.GetChild(2).GetComponent<Text>().text = count.ToString();
        // A negative expected value shows both columns as unknown.
        if (expect < 0) {
            form.GetChild(3).GetComponent<Text>().text = "未知";
            form.GetChild(4).GetComponent<Text>().text = "未知";
        } else {
            form.GetChild(3).GetComponent<Text>().text = expect.ToString();
            // Equal values take this branch and give a gap of 0, which shows as enough.
            if (count >= expect) {
                // Integer division by stu_ratio and then TeachACount; for example, count 50,
                // expect 20, ratio 2 and TeachACount 5 give 30 / 2 / 5 = 3, which above a limit of
                // 2 shows as surplus.
                int dif = (count - expect) / conf.stu_ratio / ConfManager.Instance.SchoolParams["TeachACount"];
                if (dif > ConfManager.Instance.SchoolParams["TeacherDifLimit"]) {
                    form.GetChild(4).GetComponent<Text>().text = "过剩";
                } else {
                    form.GetChild(4).GetComponent<Text>().text = "足够";
                }
            } else {
                // The same scaling applies to a shortfall; a gap above TeacherDifLimit shows as
                // far too few rather than just short.
                int dif = (expect - count) / conf.stu_ratio / ConfManager.Instance.SchoolParams["TeachACount"];
                if (dif > ConfManager.Instance.SchoolParams["TeacherDifLimit"]) {
                    form.GetChild(4).GetComponent<Text>().text = "太少";
                } else {
                    form.GetChild(4).GetComponent<Text>().text = "不够";
                }
            }
        }

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
