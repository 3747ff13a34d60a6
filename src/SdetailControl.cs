/*
 * Shows student counts broken down by grade and by level. LeftList holds one row for each grade
 * that has info, and picking a row highlights it and reloads RightList. RightList shows a total
 * row followed by one row per StudentLevel. TotalButton stands for grade -1, which means
 * school-wide counts. Each left-list load ends by invoking it, so Show opens on the school-wide
 * breakdown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class SdetailControl : MonoBehaviour
{
	public Color ChoseColor;
	public Button TotalButton;
	public ListControl LeftList;
	public ListControl RightList;

	UnityAction _close_event;

	void Awake()
	{
		this._close_event = null;
		// -1 is the value ShowRightItem treats as the whole school.
		this.TotalButton.onClick.AddListener(() => OnGradeClick(-1, TotalButton.transform));
	}

	public void Show(UnityAction close_event)
	{
		this.gameObject.SetActive(true);
		this._close_event = close_event;
		this.LeftList.LoadData((ref int index, ref float height) => {
			this.ShowLeftData(ref index, ref height);
		});
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnCloseClick()
	{
		this.Hide();
		if (this._close_event != null) {
			this._close_event();
		}
	}

	void ShowLeftData(ref int index, ref float height)
	{
		var info = StageManager.Instance.SchoolInfo.StudentInfo;
		var conf = ConfManager.Instance.StudentGrade2s;
		// Walks StudentGrade2s from its last entry to its first, so rows appear in reverse config
		// order and grades without info are skipped.
		for (int i = conf.Count - 1; i >= 0; i--) {
			if (info.GetGradeInfo(conf[i].grade, false) != null) {
				this.ShowLeftItem(index, conf[i].grade, ref height);
				index += 1;
			}
		}
		// Grade 0 does not come from the config and is labelled with a fixed string instead of a
		// StudentGrades name.
		if (info.GetGradeInfo(0, false) != null) {
			this.ShowLeftItem(index, 0, ref height);
			index += 1;
		}
		// Invoked while LeftList is still loading, so RightList is filled with the school-wide
		// view as part of Show.
		TotalButton.onClick.Invoke();
	}

	void ShowRightData(int grade, ref int index, ref float height)
	{
		// A null level marks the total row, which always comes first, so three levels give four
		// rows.
		this.ShowRightItem(index, grade, null, ref height);
		index += 1;
		var m = ConfManager.Instance.StudentLevels;
		foreach (var l in m.Values) {
			this.ShowRightItem(index, grade, l, ref height);
			index += 1;
		}
	}

	void ShowLeftItem(int index, int grade, ref float height)
	{
		var form1 = this.LeftList.GetChild(index, "Prefab/SdetailItem1");
		var button = form1.GetComponent<Button>();
		if (grade == 0) {
			form1.GetChild(0).GetComponent<Text>().text = "新生";
		}
		else {
			form1.GetChild(0).GetComponent<Text>().text = ConfManager.Instance.StudentGrades[grade].name;
		}
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => OnGradeClick(grade, form1));
		form1.gameObject.SetActive(true);
		height += form1.GetComponent<RectTransform>().sizeDelta.y;
	}

	void ShowRightItem(int index, int grade, StudentLevel conf, ref float height)
	{
		var form1 = this.RightList.GetChild(index, "Prefab/SdetailItem2");
		// A grade below zero reads whole-school counts (TotalCount1, LevelCount); otherwise the
		// counts are limited to that grade.
		if (grade < 0) {
			if (conf == null) {
				form1.GetChild(0).GetComponent<Text>().text = "总和";
				form1.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.TotalCount1.ToString();
			}
			else {
				form1.GetChild(0).GetComponent<Text>().text = conf.name;
				form1.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.LevelCount(conf.level, true).ToString();
			}
		}
		else {
			if (conf == null) {
				form1.GetChild(0).GetComponent<Text>().text = "总和";
				form1.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.GradeCount(grade, true).ToString();
			}
			else {
				form1.GetChild(0).GetComponent<Text>().text = conf.name;
				form1.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.GradeLevelCount(grade, conf.level, true).ToString();
			}
		}
		form1.gameObject.SetActive(true);
		height += form1.GetComponent<RectTransform>().sizeDelta.y;
	}

	void OnGradeClick(int grade, Transform form)
	{
		Transform item;
		for (var i = 0; i < this.LeftList.transform.childCount; i++) {
			item = this.LeftList.transform.GetChild(i);
			// Hidden rows keep their colour; among the visible ones only form gets ChoseColor.
			if (!item.gameObject.activeSelf) {
				continue;
			}
			if (item == form) {
				item.GetComponent<Image>().color = ChoseColor;
			}
			else {
				item.GetComponent<Image>().color = Color.white;
			}
		}

		this.RightList.LoadData((ref int index, ref float height) => {
			this.ShowRightData(grade, ref index, ref height);
		});
	}
}
