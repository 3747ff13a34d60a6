/*
 * Monthly expense sheet: Show hands ListControl a fill callback that reads the school's four fees
 * for the given month and writes a total row plus one row per fee, adding up each row's height as
 * it goes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Base;
using HeadMaster.Data;

/// <summary>
/// 月支出详表
/// </summary>
public class SheetControl : MonoBehaviour 
{
	public Text	TitleText;
	
	public ListControl	ListControl;
	
	UnityAction _close_event;
	
	void Awake() {
		_close_event = null;
	}
	
	public void Show(int month, UnityAction close_event) {
		gameObject.SetActive(true);
		
		_close_event = close_event;

		// The callback receives an index and height by reference, and ShowData advances both
		// through those variables.
		ListControl.LoadData(delegate(ref int index, ref float height) {
			ShowData(month, ref index, ref height);
		});
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
	
	public void OnCloseClick() {
		Hide();
		
		if (null != _close_event) { ///<有回调
			_close_event.Invoke();
			
		}
	}
	
	///<显示数据
	void ShowData(int month, ref int index, ref float height) {
		TitleText.text = month + "月支出";

		var school = StageManager.Instance.SchoolInfo;

		int wage = school.TeacherInfo.TotalWage();
		int keep = school.HardwareInfo.GetKeepFee();
		int live = school.GetLiveFee(month);
		int loan = school.GetLoanFee();
		
		// The total comes first and is the sum of the four fees, e.g. wage 100, keep 20, live 30,
		// loan 0 gives 150; five rows are written and index ends five past its start.
		ShowItem(index, "总计", wage + keep + live + loan, ref height);
		++index;
		ShowItem(index, "教师工资", wage, ref height);
		++index;
		ShowItem(index, "维护费用", keep, ref height);
		++index;
		ShowItem(index, "生活费用", live, ref height);
		++index;
		ShowItem(index, "归还贷款", loan, ref height);
		++index;
	}
	void ShowItem(int index, string name, int fee, ref float height) {
		// The item prefab must hold the name Text as child 0 and the amount Text as child 1.
		Transform child = ListControl.GetChild(index, "Prefab/SheetItem");
		
		child.GetChild(0).GetComponent<Text>().text = name;
		child.GetChild(1).GetComponent<Text>().text = fee.ValueToCStr();
		child.gameObject.SetActive(true);
		
		// Adds this row's RectTransform height to the running height.
		height += child.GetComponent<RectTransform>().sizeDelta.y;
	}
}
