/*
 * Shows a list of required buildings, comparing total capacity with demand. Show activates the
 * panel, stores the close callback and lets ListControl call ShowData. ShowData adds one row per
 * qualifying hardware kind and advances the index and height passed by reference. Closing hides
 * the panel and then invokes the stored callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;

/// <summary>
/// 建筑状态：每种必需建筑的容纳量与需求，规则同HardwareInfo的月检查
/// </summary>
public class HstateControl : MonoBehaviour {
    public ListControl ListControl;

    /// <summary>
    /// Set by each Show call and cleared in Awake, so a close with no prior Show invokes nothing.
    /// </summary>
    UnityAction _close_event;

    void Awake() {
        _close_event = null;
    }

    public void Show(UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;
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
        SchoolInfo si = StageManager.Instance.SchoolInfo;
        // Config value naming the hardware kind whose demand is the teacher headcount.
        int teacher = ConfManager.Instance.SchoolParams["TeacherHardware"];
        foreach (HardwareKind conf in ConfManager.Instance.HardwareKinds.Values) {
            // 只看必需且有容量的建筑；教师用建筑对比教师人数，其余对比预计学生人数
            if (conf.must == 0 || conf.capacity < 0) {
                continue;
            }
            // Per-building capacity times the building count; for example, capacity 50 with 3
            // buildings gives 150.
            int total = conf.capacity * si.HardwareInfo.GetHardwareCount(conf.kind, true);
            int need = conf.kind == teacher ? si.TeacherInfo.TotalCount : si.StudentInfo.ExpectCount;
            ShowItem(index, conf.name, total, need, ref height);
            index++;
        }
    }

    /// <summary>
    /// 列：建筑名称、容纳量、需求量、结论
    /// </summary>
    void ShowItem(int index, string name, int total, int need, ref float height) {
        var form = ListControl.GetChild(index, "Prefab/HstateItem");

        form.GetChild(0).GetComponent<Text>().text = name;
        form.GetChild(1).GetComponent<Text>().text = total.ToString();
        form.GetChild(2).GetComponent<Text>().text = need.ToString();
        // Equal capacity and demand count as enough.
        form.GetChild(3).GetComponent<Text>().text = total < need ? "不够" : "足够";

        form.gameObject.SetActive(true);
        // Each shown row adds its own height to the running total returned through the reference.
        height += form.GetComponent<RectTransform>().sizeDelta.y;
    }
}
