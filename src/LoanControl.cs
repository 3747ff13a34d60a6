/*
 * Loan dialog. Show takes the amount from the current school level's seek_money and displays it
 * with the monthly installment. Confirm adds the loan unless one is still outstanding; in that
 * case a prompt appears and the dialog stays open. Confirm and cancel both hide the dialog first
 * and then fire the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Base;

/// <summary>
/// 贷款：按学校等级的应急资金额度贷款，分LoanMonth个月还清
/// </summary>
public class LoanControl : MonoBehaviour {
	public Text ContentText;
	public Text PromptText;

	// 还款月数
	public int LoanMonth = 12;

	UnityAction _close_event;

	void Awake() {
		_close_event = null;
	}

	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);
		_close_event = close_event;
		PromptText.gameObject.SetActive(false);

		int money = LoanMoney();
		ContentText.text = string.Format("贷款{0}，分{1}个月还清，每月还款{2}。", money.ValueToCStr(), LoanMonth, MonthFee(money).ValueToCStr());
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void OnConfirmClick() {
		var school = StageManager.Instance.SchoolInfo;
		// 弹框在贷款后仍可再次打开，已有贷款时不能再贷
		if (!school.CanLoan()) {
			PromptText.text = "还有贷款没有还清！";
			PromptText.gameObject.SetActive(true);
			return;
		}

		int money = LoanMoney();
		// The same amount computation as Show, so the displayed amount is what is borrowed as long
		// as the school level is unchanged.
		school.AddLoan(money, MonthFee(money));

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

	// 额度与应急资金相同
	int LoanMoney() {
		return ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level].seek_money;
	}

	// 向上取整，LoanMonth个月内还清
	int MonthFee(int money) {
		// Adding LoanMonth - 1 rounds up: 1000 over 12 months gives 1011/12 = 84, and 12 payments
		// cover 1008, which is at least 1000.
		return (money + LoanMonth - 1) / LoanMonth;
	}
}
