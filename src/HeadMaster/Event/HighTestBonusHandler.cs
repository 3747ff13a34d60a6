/*
 * Offers the exam bonus for the school level with three choices. Refusing lowers student and
 * teacher feeling by the bonus amounts. The budget button opens the budget panel and leaves the
 * popup up. Granting pays the money and raises both feelings, and it finishes only when the school
 * can afford it.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考奖金发放事件处理类
    /// </summary>
    public class HighTestBonusHandler : CommonHandler
    {
        protected BudgetControl _budget_control;

        public HighTestBonusHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestBonus"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            HtestBonus htest_bonus = ConfManager.Instance.HtestBonuss[_school_info.Level];

            // The paid sum adds the teacher and student shares, plus the first-place money and
            // feeling when the final high grade's exam data has First set. For example, 3000 +
            // 2000 + 5000 gives 10000.
            int money = htest_bonus.tea_money + htest_bonus.stu_money;
            int stu_feel = htest_bonus.stu_feel;
            if (_school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, true).HTestData.First)
            {
                money += htest_bonus.fir_money;
                stu_feel += htest_bonus.fir_feel;
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, CommonTool.ValueToCStr(money)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, () =>
            {
                // Refusing applies the same feeling values negated, including any first-place
                // part.
                OnNGrantClick(-stu_feel, -htest_bonus.tea_feel);
            });
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnBudgetClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, () =>
            {
                OnGrantClick(money, stu_feel, htest_bonus.tea_feel);
            });
        }

        protected virtual void OnBudgetClick()
        {
            _budget_control.Show(null);
        }

        protected virtual void OnGrantClick(int money, int stu_feel, int tea_feel)
        {
            // With too little money, a prompt is shown and the popup stays open with no feeling
            // change.
            if (!_school_info.DecreaseMoney(money))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            _school_info.ChgStudentFeel(stu_feel);
            _school_info.ChgTeacherFeel(tea_feel);
            Finish();
        }

        protected virtual void OnNGrantClick(int stu_feel, int tea_feel)
        {
            _school_info.ChgStudentFeel(stu_feel);
            _school_info.ChgTeacherFeel(tea_feel);
            Finish();
        }
    }
}
