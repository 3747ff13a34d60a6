/*
 * Offers promotion of the year's admissions. The reputation gain is a base value plus the weighted
 * admission counts of the final high grade, and the cost is fixed per school level. The right
 * button pays and gains, the middle button opens the budget panel, and the left button goes to the
 * base click handling.
 */
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考升学宣传事件处理类
    /// </summary>
    public class HighTestSpreadHandler : CommonHandler
    {
        protected BudgetControl _budget_control;

        public HighTestSpreadHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestSpread"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            HtestSpread htest_spread = ConfManager.Instance.HtestSpreads[_school_info.Level];

            int repute = htest_spread.admit_repute;

            GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, true);
            foreach (KeyValuePair<int, float> pair in htest_spread.admits)
            {
                // Each term is cast to int before it is added, so fractions are dropped per
                // university; for example, 7 admits with weight 0.5 add 3, not 3.5.
                repute += (int)(grade_info.HTestData.GetAdmit(pair.Key) * pair.Value);
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, CommonTool.ValueToCStr(htest_spread.admit_money)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnBudgetClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, () =>
            {
                // The reputation is computed once when the popup opens and is captured for the
                // click.
                OnSpreadClick(htest_spread.admit_money, repute);
            });
        }

        protected virtual void OnBudgetClick()
        {
            _budget_control.Show(null);
        }

        protected virtual void OnSpreadClick(int money, int repute)
        {
            // If the money is short, only a prompt is shown and the popup stays.
            if (!_school_info.DecreaseMoney(money))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            _school_info.IncreaseRepute(repute);
            Finish();
        }
    }
}
