/*
 * Offers a bonus after an exam, priced per grade that currently has students. The player can
 * decline, which lowers student feeling by the configured amount, or open the budget panel while
 * the popup stays up. Paying the bonus raises feeling by the same amount.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class ExamineBonusHandler : CommonHandler
    {
        protected BudgetControl _budget_control;

        public ExamineBonusHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ExamineBonus"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            // A missing "id" selects test type 0.
            int type = !info._args.ContainsKey("id") ? 0 : int.Parse(info._args["id"].ToString());
            var test = ConfManager.Instance.StudentTests[type];
            int count = 0;
            int money = ConfManager.Instance.TestBonuss[_school_info.Level].money;

            foreach (int grade in ConfManager.Instance.StudentGrades.Keys)
            {
                if(_school_info.StudentInfo.GetGradeInfo(grade, false) != null)
                {
                    count++;
                }
            }

            // The bonus is the school-level amount times the number of grades with info, e.g. 500
            // across 3 grades gives 1500.
            money *= count;
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, test.name, CommonTool.ValueToCStr(money)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnBudgetClick);
            // The lambda captures the total computed here, so the grant charges exactly the amount
            // shown.
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, () => { OnGrantClick(money); });
        }

        protected virtual void OnBudgetClick()
        {
            _budget_control.Show(null);
        }

        protected virtual void OnGrantClick(int money)
        {
            // When the money cannot be taken, a prompt appears and the popup stays open with
            // feeling unchanged.
            if (!_school_info.DecreaseMoney(money))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }

            _school_info.ChgStudentFeel(ConfManager.Instance.TestBonuss[_school_info.Level].feel);
            Finish();
        }

        protected override void OnClick()
        {
            _school_info.ChgStudentFeel(-ConfManager.Instance.TestBonuss[_school_info.Level].feel);
            Finish();
        }
    }
}
