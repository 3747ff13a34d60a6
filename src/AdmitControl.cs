/*
 * Shows exam and admission results for the High3 grade. ShowAdmitData writes the participant count
 * to MsgText, then loads two lists. The left list gets a row per configured university, with its
 * count taken from the grade's HTestData. The right list gets a row per configured admission
 * entry, looked up by its level. Each list calls back with a shared index and height that its rows
 * advance. Closing hides the panel before the stored callback runs.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AdmitControl : MonoBehaviour
{
    public Text MsgText;

    public ListControl LeftList;
    public ListControl RightList;

    private UnityAction _close_event;

    void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ShowAdmitData();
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
    /// Adds a row for every configured university, including those with a count of zero, so the row
    /// count always equals the number of configured universities.
    /// </summary>
    private void ShowLeftData(int grade, ref int index, ref float height)
    {
        HeadMaster.Data.GradeInfo info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        foreach (var univ in ConfManager.Instance.StudentUnivs.Values)
        {
            ShowLeftItem(index, univ, info, ref height);
            ++index;
        }
    }

    private void ShowRightData(int grade, ref int index, ref float height)
    {
        HeadMaster.Data.GradeInfo info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        // StudentAdmits is iterated directly, not through Values, and each entry's count is looked
        // up by level rather than id.
        foreach (var admit in ConfManager.Instance.StudentAdmits)
        {
            ShowRightItem(index, admit, info, ref height);
            ++index;
        }
    }

    private void ShowLeftItem(int index, StudentUniv conf, HeadMaster.Data.GradeInfo info, ref float height)
    {
        Transform item = LeftList.GetChild(index, "Prefab/AdmitItem1");
        item.GetChild(0).GetComponent<Text>().text = conf.name;
        item.GetChild(1).GetComponent<Text>().text = info.HTestData.GetUniv(conf.id).ToString();
        item.gameObject.SetActive(true);

        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void ShowRightItem(int index, StudentAdmit conf, HeadMaster.Data.GradeInfo info, ref float height)
    {
        Transform item = RightList.GetChild(index, "Prefab/AdmitItem2");
        item.GetChild(0).GetComponent<Text>().text = conf.name;
        item.GetChild(1).GetComponent<Text>().text = info.HTestData.GetAdmit(conf.level).ToString();
        item.gameObject.SetActive(true);

        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void ShowAdmitData()
    {
        // Fixed to the High3 grade; both list callbacks below capture this local.
        int grade = (int)HeadMaster.Data.GradeType.High3;

        HeadMaster.Data.GradeInfo grade_info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        MsgText.text = "参加高考人数为:" + grade_info.TotalCount;

        // LoadData's callback supplies index and height by ref; the lambda forwards them so rows
        // start at the index the list passes in.
        LeftList.LoadData((ref int index, ref float height) =>
        {
            ShowLeftData(grade, ref index, ref height);
        });

        RightList.LoadData((ref int index, ref float height) =>
        {
            ShowRightData(grade, ref index, ref height);
        });
    }
}
