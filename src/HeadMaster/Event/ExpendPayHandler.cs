/*
 * Presents the monthly bill: teacher wages, hardware upkeep, living fees for the previous month
 * and loan fees. With enough money the player can view the expense sheet or pay. Otherwise a loan
 * is offered if one is possible, and failing that the seek panel, whose break path shows the over
 * panel and sets Break. The loan and seek panels call OnResetCall, which rebuilds the popup so the
 * bill and the branch are recomputed.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class ExpendPayHandler : CommonHandler
    {
        /// <summary>
        /// Set by OnHandle and reused by the pay and seek handlers, so they act on the amount that
        /// was shown.
        /// </summary>
        int _total_cost;
        protected SheetControl _sheet_control;
        protected OverControl _over_control;
        protected LoanControl _loan_control;
        protected SeekControl _seek_control;

        public ExpendPayHandler(
            UnityEngine.GameObject panel,
            SchoolInfo school,
            IEventManager manager,
            UnityEngine.GameObject sheet_panel,
            UnityEngine.GameObject over_panel,
            UnityEngine.GameObject loan_panel,
            UnityEngine.GameObject seek_panel) : base(panel, school, manager)
        {
            _total_cost = 0;
            _popup_msg = ConfManager.Instance.PopupMsgs["ExpendPay"];
            _sheet_control = sheet_panel.GetComponent<SheetControl>();
            _over_control = over_panel.GetComponent<OverControl>();
            _loan_control = loan_panel.GetComponent<LoanControl>();
            _seek_control = seek_panel.GetComponent<SeekControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int month = _school_info.TimeManager.CurrentMonth - 1;
            // Bills the previous month, wrapping month 1 around to 12.
            month = month <= 0 ? 12 : month;

            int wage = _school_info.TeacherInfo.TotalWage();
            int hwfee = _school_info.HardwareInfo.GetKeepFee();
            int livefee = _school_info.GetLiveFee(month);
            int loanfee = _school_info.GetLoanFee();
            _total_cost = wage + hwfee + livefee + loanfee;
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                CommonTool.ValueToCStr(wage),
                CommonTool.ValueToCStr(hwfee),
                month,
                CommonTool.ValueToCStr(livefee),
                ConfManager.Instance.SchoolParams["LiveFee"],
                CommonTool.ValueToCStr(loanfee),
                CommonTool.ValueToCStr(_total_cost)
            ));

            // Money must strictly exceed the total, so money equal to the cost falls through to
            // the loan or seek choice.
            if (_school_info.Money > _total_cost)
            {
                _popup_control.SetButton(PopupButton.Left, _popup_msg.left, () => { OnSheetClick(month); });
                _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnPayClick);
            }
            else if (_school_info.CanLoan())
            {
                _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle2, OnLoanClick);
            }
            else
            {
                _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnSeekClick);
            }
        }

        private void OnSheetClick(int month)
        {
            _sheet_control.Show(month, null);
        }

        private void OnPayClick()
        {
            if (!_school_info.DecreaseMoney(_total_cost))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }

            // Loan fees are settled only after the whole cost has been taken successfully.
            _school_info.PayLoanFee();
            _school_info.ExpendFlag = false;
            Finish();
        }

        private void OnLoanClick()
        {
            _loan_control.Show(OnResetCall);
        }

        private void OnSeekClick()
        {
            // The seek panel gets twice the shortfall, e.g. a cost of 1000 against 600 in hand
            // gives 800.
            _seek_control.Show(OnBreakClick, OnResetCall, (int)(_total_cost - _school_info.Money) * 2);
        }

        private void OnResetCall()
        {
            // ResetButton runs before OnHandle re-wires the buttons for whichever branch now
            // applies.
            _popup_control.ResetButton();
            OnHandle(_event_info);
        }

        private void OnBreakClick()
        {
            _over_control.Show();
            _school_info.ExpendFlag = false;
            _school_info.Break = true;
            Finish();
        }
    }
}
