/*
 * Shows score statistics for a grade as two lists: LeftList ranks single scores and RightList
 * counts scores per configured band. Show picks one of two modes. The high-test mode is fixed on
 * grade High3 and uses MsgPanel. The tab mode treats UpPanel's first three children as grades 3, 2
 * and 1. Clicking a tab highlights it, sets the title and reloads both lists through LoadData
 * callbacks, which add rows by advancing the index and adding each row's height.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class ScoreControl : MonoBehaviour
{
	public Color ChoseColor;
	public Text TitleText;
	public GameObject MsgPanel;
	public GameObject UpPanel;
	public ListControl LeftList;
	public ListControl RightList;

	/// <summary>
	/// Close callback from Show; OnCloseClick runs it after hiding when it is not null.
	/// </summary>
	UnityAction _close_event;

	void Awake()
	{
		this._close_event = null;
	}

	public void Show(bool is_htest, UnityAction close_event)
	{
		this.gameObject.SetActive(true);
		this._close_event = close_event;
		if (is_htest) {
			this.MsgPanel.SetActive(true);
			this.UpPanel.SetActive(false);
			this.ShowHTestData();
		}
		else {
			this.MsgPanel.SetActive(false);
			this.UpPanel.SetActive(true);
			this.ShowUpData();
		}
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

	/// <summary>
	/// Selects the first visible tab by invoking its click. With no grade data no tab is shown or
	/// selected.
	/// </summary>
	void ShowUpData()
	{
		Transform tab;
		Transform first_tab = null;
		var panel = this.UpPanel.transform.GetChild(0);
		for (var i = 0; i < panel.childCount; i++) {
			tab = panel.GetChild(i);
			if (this.SetUpItem(i, tab)) {
				if (first_tab == null) {
					first_tab = tab;
				}
			}
		}
		if (first_tab != null) {
			first_tab.GetComponent<Button>().onClick.Invoke();
		}
	}

	void ShowLeftData(int grade, bool is_htest, ref int index, ref float height)
	{
		// Left rows come from HTestData or ScoreData of the grade info, depending on is_htest, and
		// index advances by one per score.
		var info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, is_htest);
		if (is_htest) {
			foreach (var score in info.HTestData.ScoreRank) {
				this.ShowLeftItem(index, score, is_htest, ref height);
				index += 1;
			}
		}
		else {
			foreach (var score in info.ScoreData.ScoreRank) {
				this.ShowLeftItem(index, score, is_htest, ref height);
				index += 1;
			}
		}
	}

	void ShowRightData(int grade, bool is_htest, ref int index, ref float height)
	{
		var ss = ConfManager.Instance.StudentScores;
		var info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, is_htest);
		// One right row per StudentScores entry, each looked up by its id in the grade's
		// ScoreDict.
		foreach (var s in ss) {
			this.ShowRightItem(index, s, info, is_htest, ref height);
			index += 1;
		}
	}

	bool SetUpItem(int index, Transform form)
	{
		int grade = -1;

		var button = form.GetComponent<Button>();
		var text1 = form.GetChild(0).GetComponent<Text>();
		button.onClick.RemoveAllListeners();
		// Tab position sets the grade in reverse, so tab 0 is grade 3 and tab 2 is grade 1; any
		// further tab is hidden and reports false.
		switch (index) {
			case 0:
				grade = 3;
				break;
			case 1:
				grade = 2;
				break;
			case 2:
				grade = 1;
				break;
			default:
				form.gameObject.SetActive(false);
				return false;
		}
		// A grade without score info hides its tab, so the first visible tab may be grade 2 or
		// grade 1.
		if (StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, false) == null) {
			form.gameObject.SetActive(false);
			return false;
		}
		text1.text = ConfManager.Instance.StudentGrades[grade].name;
		// Tabs always open the non-high-test view of their grade.
		button.onClick.AddListener(() => OnButtonClick(grade, false, form));
		form.gameObject.SetActive(true);

		return true;
	}

	void ShowLeftItem(int index, int score, bool is_htest, ref float height)
	{
		var form1 = this.LeftList.GetChild(index, "Prefab/ScoreItem1");
		var text1 = form1.GetChild(0).GetComponent<Text>();
		var text2 = form1.GetChild(1).GetComponent<Text>();

		// The rank shown is 1-based, so the row at index 0 reads 1.
		text1.text = (index + 1).ToString();
		text2.text = score.ToString();
		form1.gameObject.SetActive(true);
		// height sums each row's sizeDelta.y; two rows of 40 units add 80.
		height += form1.GetComponent<RectTransform>().sizeDelta.y;
	}

	void ShowRightItem(int index, StudentScore conf, GradeInfo info, bool is_htest, ref float height)
	{
		var form1 = this.RightList.GetChild(index, "Prefab/ScoreItem2");
		var text1 = form1.GetChild(0).GetComponent<Text>();
		var text2 = form1.GetChild(1).GetComponent<Text>();

		// The band label is down-up, so a config with down 60 and up 79 shows 60-79.
		text1.text = conf.down + "-" + conf.up;
		if (is_htest) {
			text2.text = info.HTestData.ScoreDict[conf.id].ToString();
		}
		else {
			text2.text = info.ScoreData.ScoreDict[conf.id].ToString();
		}
		form1.gameObject.SetActive(true);
		height += form1.GetComponent<RectTransform>().sizeDelta.y;
	}

	void OnButtonClick(int grade, bool is_htest, Transform form)
	{
		Transform item;
		Transform panel = this.UpPanel.transform.GetChild(0);
		for (var i = 0; i < panel.transform.childCount; i++) {
			item = panel.transform.GetChild(i);
			// Hidden tabs are skipped; among the visible ones only the clicked form gets
			// ChoseColor and the rest turn white.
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

		this.LeftList.LoadData((ref int index, ref float height) => {
			this.ShowLeftData(grade, is_htest, ref index, ref height);
		});

		this.RightList.LoadData((ref int index, ref float height) => {
			this.ShowRightData(grade, is_htest, ref index, ref height);
		});

		// The title comes from the regular ScoreData test id, looked up in StudentTests.
		var tid = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, false).ScoreData.ID;
		var tconf = ConfManager.Instance.StudentTests[tid];
		this.TitleText.text = tconf.name;
	}

	void ShowHTestData()
	{
		int grade = (int)GradeType.High3;
		var info = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
		// High-test mode shows the participant count in MsgPanel's first child and takes the title
		// from HTestData.
		this.MsgPanel.transform.GetChild(0).GetComponent<Text>().text = "参加高考人数为:" + info.TotalCount;
		this.TitleText.text = info.HTestData.GetName();
		this.LeftList.LoadData((ref int index, ref float height) => {
			this.ShowLeftData(grade, true, ref index, ref height);
		});
		this.RightList.LoadData((ref int index, ref float height) => {
			this.ShowRightData(grade, true, ref index, ref height);
		});
	}
}
