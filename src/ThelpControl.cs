/*
 * Shows a help screen per teaching subject: a left list of subjects, and a right list giving each
 * teacher level's student capacity and upgrade cost for the chosen subject. There is no total
 * entry, so after the left list is built the first subject's button is clicked, which selects it
 * and loads its levels.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;

public class ThelpControl : MonoBehaviour {
    public Color ChoseColor;
    public ListControl LeftList;
    public ListControl RightList;
    UnityEngine.Events.UnityAction _close_event = null;

    void Awake() {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;
        LeftList.LoadData(delegate (ref int index, ref float height) {
            ShowLeftData(ref index, ref height);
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

    void ShowLeftData(ref int index, ref float height) {
        // Only the first row's button is kept; with no subjects it stays null and nothing is
        // selected.
        Button button = null;
        foreach (TeachSubject item in ConfManager.Instance.TeachSubjects.Values) {
            if (null == button) {
                button = ShowLeftItem(index, item, ref height);
            } else {
                ShowLeftItem(index, item, ref height);
            }
            index++;
        }
        if (null != button) button.onClick.Invoke();
    }

    void ShowRightData(int subject, ref int index, ref float height) {
        foreach (TeacherLevel item in ConfManager.Instance.TeacherLevels.Values) {
            ShowRightItem(index, subject, item, ref height);
            index++;
        }
    }

    Button ShowLeftItem(int index, TeachSubject conf, ref float height) {
        var form = LeftList.GetChild(index, "Prefab/ThelpItem1");
        Button button = form.GetComponent<Button>();

        form.GetChild(0).GetComponent<Text>().text = conf.name;

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate {
            OnSubjectClick(conf.id, form);
        });

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
        return button;
    }

    void ShowRightItem(int index, int subject, TeacherLevel conf, ref float height) {
        var form = RightList.GetChild(index, "Prefab/ThelpItem2");
        TeachSubject ts = ConfManager.Instance.TeachSubjects[subject];
        // Both indexers assume the subject id is present in the global subjects and in this
        // level's effects.
        TeacherEffect te = conf.TeacherEffects[subject];

        form.GetChild(0).GetComponent<Text>().text = conf.name;
        // Capacity is the subject ratio times the level's base count; for example, stu_ratio 2 and
        // stu_count 30 show 60.
        form.GetChild(1).GetComponent<Text>().text = (ts.stu_ratio * conf.stu_count).ToString();

        // A negative up_next marks a level with no higher level, so text is shown in place of a
        // cost.
        if (conf.up_next < 0) {
            form.GetChild(2).GetComponent<Text>().text = "不能提升";
        } else {
            form.GetChild(2).GetComponent<Text>().text = conf.cost.ToString();
        }

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }

    void OnSubjectClick(int subject, Transform form) {
        // The selected row gets ChoseColor, other active rows turn white, and then the right list
        // reloads for this subject.
        foreach(Transform item in LeftList.transform) {
            if (!item.gameObject.activeSelf) continue;
            if (item == form) {
                item.GetComponent<Image>().color = ChoseColor;
            } else {
                item.GetComponent<Image>().color = Color.white;
            }
        }
        RightList.LoadData(delegate (ref int index, ref float height) {
            ShowRightData(subject, ref index, ref height);
        });
    }
}
