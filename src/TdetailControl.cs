/*
 * Shows the teacher detail screen as two panes: the left list has one entry per configured
 * teaching subject, and TotalButton stands for all subjects. Selecting an entry reloads the right
 * list with a summary row and then one row per teacher level. Rows for one subject and one level
 * get upgrade and fire buttons. Fire opens PromptControl with one of three messages, and upgrade
 * opens UpgradePanel for a batch upgrade paid with the subject's grow points. After an action,
 * only the affected right-list rows are redrawn in place, and Show must be called first because it
 * stores the close callback and triggers the first load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Base;

public class TdetailControl : MonoBehaviour {
    /// <summary>
    /// Background color for the selected left entry; OnSubjectClick resets every other visible
    /// entry to white.
    /// </summary>
    public Color ChoseColor;
    public Button TotalButton;
    public ListControl LeftList;
    public ListControl RightList;
    public PromptControl PromptControl;
    public TstateControl TstateControl;
    public BudgetControl BudgetControl;

    /// <summary>
    /// Set by Show and run after hiding in OnCloseClick; when it is null, closing only hides the
    /// screen.
    /// </summary>
    UnityAction _close_event = null;

    #region 批量提升相关

    // 批量提升面板
    public GameObject UpgradePanel;

    // 输入提升数量
    public InputField CountInput;

    // 老师名称
    public Text TitleText;

    // 划分总和
    public Text TotalText;

    // 当前老师数量
    public Text NowText;

    // 批量数量
    public Text CountText;

    // 提示信息框
    public Text PromptText;

    // 确认按钮
    public Button ConfirmButton;

    // 取消按钮
    public Button CancelButton;

    #endregion

    void Awake() {
        _close_event = null;
        UpgradePanel.SetActive(false);
        TotalButton.onClick.AddListener(delegate {
            // Subject -1 puts ShowRightItem into its all-subjects mode, which shows school-wide
            // counts and disables every action.
            OnSubjectClick(-1, TotalButton.transform);
        });
    }

    public void Show(UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;
        // ShowLeftData advances index once per row and adds each row's height to height through
        // the ref parameters.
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
        foreach (TeachSubject item in ConfManager.Instance.TeachSubjects.Values) {
            ShowLeftItem(index, item, ref height);
            index++;
        }
        // After the subject rows are built, clicking TotalButton highlights it and fills the right
        // list with the all-subjects view.
        TotalButton.onClick.Invoke();
    }

    void ShowRightData(int subject, ref int index, ref float height) {
        // Row 0 is the summary row (conf null), and levels follow from index 1 in the dictionary's
        // enumeration order; the upgrade paths redraw rows by these positions.
        ShowRightItem(index, subject, null, ref height);
        index++;
        foreach (TeacherLevel item in ConfManager.Instance.TeacherLevels.Values) {
            ShowRightItem(index, subject, item, ref height);
            index++;
        }
    }

    void ShowLeftItem(int index, TeachSubject conf, ref float height) {
        var form = LeftList.GetChild(index, "Prefab/TdetailItem1");
        Button button = form.GetComponent<Button>();

        form.GetChild(0).GetComponent<Text>().text = conf.name;

        // Clearing first keeps exactly one listener per button when GetChild returns the same row
        // object again for this index.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate {
            OnSubjectClick(conf.id, form);
        });

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// Child layout of a row: 0 is the name, 1 is the count, 2 is the upgrade button, 3 is the fire
    /// button and 4 is the grow-point text.
    /// </summary>
    void ShowRightItem(int index, int subject, TeacherLevel conf, ref float height) {
        var form = RightList.GetChild(index, "Prefab/TdetailItem2");
        SchoolInfo si = StageManager.Instance.SchoolInfo;
        Text text1 = form.GetChild(0).GetComponent<Text>();
        Text text2 = form.GetChild(1).GetComponent<Text>();
        Button button1 = form.GetChild(2).GetComponent<Button>();
        Button button2 = form.GetChild(3).GetComponent<Button>();
        Text text3 = form.GetChild(4).GetComponent<Text>();

        // In all-subjects mode, the buttons stay visible but are disabled, and their first child
        // is hidden.
        if (subject < 0) {
            if (null == conf) {
                // 教师总和
                text1.text = "总和";
                text2.text = si.TeacherInfo.TotalCount.ToString();
            } else {
                // 某级老师总和
                text1.text = conf.name;
                text2.text = si.TeacherInfo.LevelCount(conf.level).ToString();
            }
            // 不能做任何操作（提升/解雇/批量提升/批量解雇）
            button1.enabled = false;
            button2.enabled = false;
            button1.transform.GetChild(0).gameObject.SetActive(false);
            button2.transform.GetChild(0).gameObject.SetActive(false);
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            text3.gameObject.SetActive(false);
        } else if (null == conf)
        {
            // 每科老师总和
            text1.text = "总和";
            text2.text = si.TeacherInfo.SubjectCount(subject).ToString();
            // Grow points are cut to int before formatting, so for example 125.8 is shown as 125.
            text3.text = string.Format("共{0}成长点", CommonTool.ValueToCStr((int)si.TeacherInfo.GetTeachGrow(subject)));
            // 不能做任何操作（提升/解雇/批量提升/批量解雇）
            button1.enabled = false;
            button2.enabled = false;
            button1.transform.GetChild(0).gameObject.SetActive(false);
            button2.transform.GetChild(0).gameObject.SetActive(false);
            // On a subject's summary row, both buttons are hidden entirely and only the grow-point
            // text is shown.
            button1.gameObject.SetActive(false);
            button2.gameObject.SetActive(false);
            text3.gameObject.SetActive(true);
        } else {
            // 单科单级老师
            int count = si.TeacherInfo.SubjectLevelCount(subject, conf.level);
            text1.text = conf.name;
            text2.text = count.ToString();
            // A level with no teachers allows no action; a negative up_next marks a level with no
            // higher level, which leaves only firing.
            if (count > 0) {
                // 是否可以提升
                if (conf.up_next >= 0) {
                    button1.enabled = true;
                    button1.transform.GetChild(0).gameObject.SetActive(true);
                    button1.onClick.RemoveAllListeners();
                    button1.onClick.AddListener(delegate {
                        // The closure captures index so that the upgrade panel later knows which
                        // row to redraw.
                        OnUpClick(index, subject, conf);
                    });
                } else {
                    button1.enabled = false;
                    button1.transform.GetChild(0).gameObject.SetActive(false);
                }
                // 是否可以解雇
                button2.enabled = true;
                button2.transform.GetChild(0).gameObject.SetActive(true);
                button2.onClick.RemoveAllListeners();
                button2.onClick.AddListener(delegate {
                    OnFireClick(index, subject, conf);
                });
            } else {
                // 不能做任何操作（提升/解雇/批量提升/批量解雇）
                button1.enabled = false;
                button2.enabled = false;
                button1.transform.GetChild(0).gameObject.SetActive(false);
                button2.transform.GetChild(0).gameObject.SetActive(false);
            }
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            text3.gameObject.SetActive(false);
        }

        form.gameObject.SetActive(true);
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }

    void OnSubjectClick(int subject, Transform form) {
        // Inactive children are skipped and keep their color.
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

    void OnUpClick(int index, int subject, TeacherLevel conf) {
        ShowUpgradeData(index, subject, conf);
    }

    void OnFireClick(int index, int subject, TeacherLevel conf) {
        SchoolInfo si = StageManager.Instance.SchoolInfo;
        // The indexer assumes the subject id is a key in TeachSubjects.
        TeachSubject ts = ConfManager.Instance.TeachSubjects[subject];
        // count is the subject's total across all levels, so these checks ask whether this is the
        // subject's last teacher.
        int count = si.TeacherInfo.SubjectCount(subject);
        // Checks run in order: if the last teacher is teaching an existing course (with si.Teach
        // set), TeacherLess1 wins over TeacherLess2; in both cases only a close button is offered.
        if (1 == count  && si.Teach && si.CourseInfo.HasCourse(subject)) {
            PromptInfo pi = ConfManager.Instance.PromptInfos["TeacherLess1"];


            PromptControl.SetTitle(pi.title);
            PromptControl.SetContent(string.Format(pi.content, ts.name));
            PromptControl.SetButton(PromptButton.Middle, pi.middle, OnFireCancel);
            PromptControl.Show();
        } else if (1 == count && 1 == ts.must) {
            PromptInfo pi = ConfManager.Instance.PromptInfos["TeacherLess2"];


            PromptControl.SetTitle(pi.title);
            PromptControl.SetContent(string.Format(pi.content, ts.name, ts.name));
            PromptControl.SetButton(PromptButton.Middle, pi.middle, OnFireCancel);
            PromptControl.Show();
        } else {
            PromptInfo pi = ConfManager.Instance.PromptInfos["TeacherFire"];

            PromptControl.SetTitle(pi.title);
            // Format arguments {0} to {3} are the GetTeacherAgeO value, the level name, the
            // subject name and fire_fee.
            PromptControl.SetContent(string.Format(pi.content, si.TeacherInfo.GetTeacherAgeO(conf.level, subject),
                conf.name, ts.name, conf.fire_fee));
            PromptControl.SetButton(PromptButton.Left, pi.left, OnFireCancel);
            // The middle button opens the teacher state screen on top, without closing this
            // prompt.
            PromptControl.SetButton(PromptButton.Middle, pi.middle, OnStateClick );
            PromptControl.SetButton(PromptButton.Right, pi.right, ()=>{
               OnFireConfirm(index, subject, conf);
            });
            PromptControl.Show();
        }
    }

    public void OnBudgetClick() {
        BudgetControl.Show(null);
    }

    void OnStateClick() {
        TstateControl.Show(null);
    }

    void OnUpCancel() {
        PromptControl.Hide();
    }

    void OnUpConfirm(int index, int subject, TeacherLevel conf) {
        SchoolInfo si = StageManager.Instance.SchoolInfo;
        TeacherInfo ti = si.TeacherInfo;
        float grow = ti.GetTeachGrow(subject);

        // If grow is short, for example cost 60 and grow 45, an error is shown and the prompt
        // stays open with nothing changed.
        if (conf.cost > grow) {
            PromptControl.SetPrompt(string.Format(ConfManager.Instance.PromptKeys["TeachGrowLess"],
                ConfManager.Instance.TeachSubjects[subject].name));
            return;
        }

        // ShowRightItem needs a ref height, and the accumulated value is discarded here.
        float height = 0;

        PromptControl.Hide();

        // Points are deducted before UpgradeTeacher is called; for example, grow 100 and cost 60
        // leave 40.
        ti.UpdTeachGrow(subject, -conf.cost);

        ti.UpgradeTeacher(conf.level, conf.up_next, subject);

        ShowRightItem(0, subject, null, ref height);
        ShowRightItem(index,  subject, conf, ref height);
        // The row at index - 1 is redrawn with the up_next level's config.
        ShowRightItem(index - 1,  subject, ConfManager.Instance.TeacherLevels[conf.up_next], ref height);
    }

    void OnFireCancel() {
        PromptControl.Hide();
    }

    void OnFireConfirm(int index, int subject, TeacherLevel conf) {
        SchoolInfo si = StageManager.Instance.SchoolInfo;

        // When DecreaseMoney returns false, the method returns before any teacher or feeling
        // change, and the prompt stays open.
        if (!si.DecreaseMoney(conf.fire_fee)) {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        float height = 0;

        PromptControl.Hide();

        si.ChgTeacherFeel(conf.fire_feel);
        // One teacher at this level is removed, and the summary row and this row are then redrawn.
        si.TeacherInfo.RemoveTeacher(conf.level, subject);

        ShowRightItem(0, subject, null, ref height);
        ShowRightItem(index, subject, conf, ref height);
    }

    // 弹出提升界面
    void ShowUpgradeData(int index, int subject, TeacherLevel conf) {
        TitleText.text = "提升" + conf.name + ConfManager.Instance.TeachSubjects[subject].name + "老师";

        TeacherInfo ti = StageManager.Instance.SchoolInfo.TeacherInfo;
        // The batch limit is min(grow / cost, teachers at this level); for example, grow 250.7
        // becomes 250, so cost 60 gives 4, which is cut to 3 if only 3 teachers exist.
        int total = (int)ti.GetTeachGrow(subject);
        int nowCount = ti.SubjectLevelCount(subject, conf.level);
        int count = total / conf.cost;
        if (count > nowCount) {
            count = nowCount;
        }

        TotalText.text = CommonTool.ValueToCStr(total);
        NowText.text = nowCount.ToString();
        CountText.text = count.ToString();
        CountInput.text = count.ToString();

        // Both listeners are replaced on every open so that confirm acts on the row that opened
        // the panel.
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(OnCancelClick);

        ConfirmButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.AddListener(delegate {
            OnBatchUpgradeConfirm(index, subject, conf);
        });

        // Hides any error left over from the last time the panel was open.
        PromptText.gameObject.SetActive(false);
        UpgradePanel.SetActive(true);
    }

    // 取消按钮事件
    void OnCancelClick() {
        UpgradePanel.SetActive(false);
    }

    // 批量提升
    void OnBatchUpgradeConfirm(int index, int subject, TeacherLevel conf) {
        TeacherInfo ti = StageManager.Instance.SchoolInfo.TeacherInfo;
        // The limit is recomputed from current data at confirm time instead of reusing the values
        // shown when the panel opened.
        int total = (int)ti.GetTeachGrow(subject);
        int nowCount = ti.SubjectLevelCount(subject, conf.level);
        int count = total / conf.cost;
        if (count > nowCount) {
            count = nowCount;
        }

        int up_count;
        // Text that is not a number, zero or less, or above the limit resets the input to the
        // limit and keeps the panel open; for example, limit 3 and input "5" show "3" again.
        if (!int.TryParse(CountInput.text, out up_count) || up_count <= 0 || up_count > count) {
            CountInput.text = count.ToString();
            ShowPrompt("提升数量错误！");
            return;
        }

        float height = 0;

        // Grow points for all up_count upgrades are deducted at once. For example, cost 60 and up_count 3
        // deduct 180.
        ti.UpdTeachGrow(subject, -conf.cost * up_count);

        // 提升的数量
        ti.UpgradeTeachers(conf.level, conf.up_next, subject, up_count);

        UpgradePanel.SetActive(false);

        // Redraws the summary row, this row and the row at index - 1 as the up_next level,
        // matching the single-upgrade path.
        ShowRightItem(0, subject, null, ref height);
        ShowRightItem(index, subject, conf, ref height);
        ShowRightItem(index - 1, subject, ConfManager.Instance.TeacherLevels[conf.up_next], ref height);
    }

    // 提示信息
    void ShowPrompt(string msg) {
        PromptText.text = msg;
        PromptText.gameObject.SetActive(true);
    }

}
