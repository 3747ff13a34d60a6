/*
 * Lists, per teaching subject, the current teacher count and how many teachers retire at the end
 * of the configured retirement month of the target year. The header text says whether that month
 * falls this year or next.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class TretireControl : MonoBehaviour {
    public Text PromptText;
    public ListControl ListControl;
    UnityEngine.Events.UnityAction _close_event = null;

    void Awake() {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event) {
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
        int year = StageManager.Instance.TimeManager.CurrentYear;
        // The year comes from StageManager.Instance.TimeManager and the current month from
        // SchoolInfo.TimeManager.
        int month = ConfManager.Instance.SchoolParams["RetireMonth"];
        // Once the current month is past RetireMonth, the target is next year; for example,
        // RetireMonth 6 and month 8 give year + 1, while month 6 still counts as this year.
        if (month < StageManager.Instance.SchoolInfo.TimeManager.CurrentMonth) {
            year++;
            PromptText.text = "明年" + month + "月底教师退休情况如下";
        } else {
            PromptText.text = "今年" + month + "月底教师退休情况如下";
        }

        foreach (TeachSubject item in ConfManager.Instance.TeachSubjects.Values) {
            ShowItem(index, item, year, ref height);
            index++;
        }
    }

    void ShowItem(int index, TeachSubject conf, int year, ref float height) {
        SchoolInfo si = StageManager.Instance.SchoolInfo;

        var form = ListControl.GetChild(index, "Prefab/TretireItem");

        form.GetChild(0).GetComponent<Text>().text = conf.name;
        form.GetChild(1).GetComponent<Text>().text = si.TeacherInfo.SubjectCount(conf.id).ToString();
        // The retirement count is for the year chosen in ShowData.
        form.GetChild(2).GetComponent<Text>().text = si.TeacherInfo.RetireSCount(conf.id, year).ToString();

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
