/*
 * Lists, per grade, the teaching subjects that have courses, with each subject's count and a
 * pressure figure. Grade tabs are built by position: tab 0 is grade 3, tab 1 grade 2 and tab 2
 * grade 1, and a tab is hidden when its grade has no info. With no visible tab, the prompt and
 * message panels replace the list. Otherwise the first tab's click is invoked, which highlights it
 * and reloads ListControl.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class ScourseControl : MonoBehaviour
{
	public Color ChoseColor;
	public GameObject PromptPanel;
	public GameObject MsgPanel;
	public GameObject UpPanel;
	public ListControl ListControl;

	UnityAction _close_event;

	void Awake()
	{
		this._close_event = null;
	}

	public void Show(UnityAction close_event)
	{
		this.gameObject.SetActive(true);
		this._close_event = close_event;
		this.MsgPanel.SetActive(false);
		this.UpPanel.SetActive(true);
		this.ShowUpData();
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
		// No grade has info, so nothing can be selected and the list stays hidden.
		if (first_tab == null) {
			this.MsgPanel.SetActive(true);
			this.PromptPanel.SetActive(true);
			this.ListControl.gameObject.SetActive(false);
		}
		else {
			this.MsgPanel.SetActive(false);
			this.PromptPanel.SetActive(false);
			this.ListControl.gameObject.SetActive(true);
			first_tab.GetComponent<Button>().onClick.Invoke();
		}
	}

	void ShowData(int grade, ref int index, ref float height)
	{
		int count;
		var list = ConfManager.Instance.TeachSubjects;
		foreach (var t in list.Values) {
			count = StageManager.Instance.SchoolInfo.CourseInfo.GetCourse(grade, t.id);
			// Subjects with a count of zero or less get no row.
			if (count > 0) {
				this.ShowItem(index, t, count, ref height);
				index += 1;
			}
		}
		// The prompt shows when height is still zero after the loop, which happens when it arrived
		// as zero and no subject had a positive count.
		if (height == 0) {
			this.PromptPanel.SetActive(true);
		}
		else {
			this.PromptPanel.SetActive(false);
		}
	}

	bool SetUpItem(int index, Transform form)
	{
		int grade = -1;

		var button = form.GetComponent<Button>();
		var text1 = form.GetChild(0).GetComponent<Text>();
		button.onClick.RemoveAllListeners();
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
		if (StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, false) == null) {
			form.gameObject.SetActive(false);
			return false;
		}
		text1.text = ConfManager.Instance.StudentGrades[grade].name;
		button.onClick.AddListener(() => OnButtonClick(grade, form));
		form.gameObject.SetActive(true);

		return true;
	}

	void ShowItem(int index, TeachSubject conf, int count, ref float height)
	{
		var form1 = this.ListControl.GetChild(index, "Prefab/ScourseItem");
		var text1 = form1.GetChild(0).GetComponent<Text>();
		var text2 = form1.GetChild(1).GetComponent<Text>();
		var text3 = form1.GetChild(2).GetComponent<Text>();

		text1.text = conf.name;
		text2.text = count.ToString();
		// The pressure column is count times the subject's StudentPress effect, so 3 courses with
		// effect 2 show 6.
		text3.text = (count * conf.GetEffect((int)EffectType.StudentPress)).ToString();
		form1.gameObject.SetActive(true);
		height += form1.GetComponent<RectTransform>().sizeDelta.y;
	}

	void OnButtonClick(int grade, Transform form)
	{
		Transform item;
		Transform panel = this.UpPanel.transform.GetChild(0);
		for (var i = 0; i < panel.transform.childCount; i++) {
			item = panel.transform.GetChild(i);
			// Only visible tabs are recoloured; the clicked one gets ChoseColor and the others
			// turn white.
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

		this.ListControl.LoadData((ref int index, ref float height) => {
			this.ShowData(grade, ref index, ref height);
		});
	}
}
