/*
 * Publicity dialog where the player spends money to raise the school's repute. Show reads the
 * current repute's config to display the points left before spread_limit and the spending cap.
 * OnConfirmClick validates the entered amount, deducts it from the school and converts it to
 * repute at money_point per point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Base;

/// <summary>
/// 宣传
/// </summary>
public class SpreadControl : MonoBehaviour {
	public Text NowText;
	public Text NowExtra;
	public Text UpText;
	public Text UpExtra;
	
	public Text UseExtra;
	public Text PromptText;
	public InputField UseInput;
	
	public BudgetControl BudgetControl;
	
	UnityAction _close_event;

	void Awake() {
		_close_event = null;
	}
	
	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);
		
		_close_event = close_event;

		int repute = StageManager.Instance.SchoolInfo.Repute;
		var conf = ConfManager.Instance.GetSchoolRepute(repute);

		NowText.text = repute.ToString();
		NowExtra.text = conf.name;
		
		if (0 == conf.spread_limit) {
			UpText.text = "不能升级";
			UseExtra.text = "没有限制";
		}
		else {
			// A spread_limit of 0 means no cap; otherwise, e.g. limit 50, repute 40, money_point
			// 10000 gives up 10 and max 100000, multiplied in long rather than int.
			int up = conf.spread_limit - repute;
			long max = up;
			max *= conf.money_point;
			
			UpText.text = up.ToString();
			UseExtra.text = string.Format("最大{0}", max.ValueToCStr());
		}
		
		UpExtra.text = string.Format("每{0}增加1点", conf.money_point.ValueToCStr());
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	public void OnConfirmClick() {
		long money;
		// Empty, not a number or not above zero: nothing to spend.
		if (!long.TryParse(UseInput.text, out money) || money <= 0) {
			PromptText.text = "请先输入金额！";
			PromptText.gameObject.SetActive(true);
			return;
		}
		
		var school = StageManager.Instance.SchoolInfo;

		int repute = school.Repute;

		// The entered amount is scaled by 10000 before every comparison, so input 3 becomes 30000.
		money *= 10000;

		var conf = ConfManager.Instance.GetSchoolRepute(repute);
		if (0 != conf.spread_limit) { ///<可以升级
			long max = conf.spread_limit - repute;
			max *= conf.money_point;

			// Checked before DecreaseMoney so a rejected amount is never deducted; an amount equal
			// to the cap passes.
			if (max < money) { ///<超过上限
				PromptText.text = "金额超过最大限制！";
				PromptText.gameObject.SetActive(true);
				return;
			}
		}

		if (false == school.DecreaseMoney(money)) { ///<资金不足
			PromptText.text = "宣传费用不足！";
			PromptText.gameObject.SetActive(true);
			return;
		}

		// Integer division drops any remainder: with money_point 20000, spending 30000 yields 1
		// point.
		int up = (int)(money / conf.money_point);
		school.IncreaseRepute(up);

		Hide();
		
		if (null != _close_event) { ///<有回调
			_close_event.Invoke();
			
		}
	}
	
	public void OnCancelClick() {
		Hide();
		
		if (null != _close_event) { ///<有回调
			_close_event.Invoke();
			
		}
	}
	
	/// <summary>
	/// Opens the budget panel with no close callback; this dialog is not hidden.
	/// </summary>
	public void OnBudgetClick() {
		BudgetControl.Show(null);
	}
}
