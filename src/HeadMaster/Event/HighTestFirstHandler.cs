/*
 * Announces the top exam score of the final high grade and offers a paid promotion. The left
 * button goes to the base click handling. The middle button opens the budget panel and keeps the
 * popup. The right button pays the promotion cost and adds reputation.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考出红榜事件处理类
    /// </summary>
    public class HighTestFirstHandler : CommonHandler
    {
        protected BudgetControl _budget_control;

        public HighTestFirstHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestFirst"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            HtestSpread htest_spread = ConfManager.Instance.HtestSpreads[_school_info.Level];
            // The shown score is ScoreRank[0], so the rank list must have at least one entry.
            int score = _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, true).HTestData.ScoreRank[0];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year, score, CommonTool.ValueToCStr(htest_spread.first_money)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnBudgetClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnSpreadClick);
        }

        protected virtual void OnBudgetClick()
        {
            _budget_control.Show(null);
        }

        protected virtual void OnSpreadClick()
        {
            // Cost and reputation are looked up again by the school level at click time.
            HtestSpread htest_spread = ConfManager.Instance.HtestSpreads[_school_info.Level];

            // Without enough money, a prompt appears and the popup stays, with no reputation
            // gained.
            if (!_school_info.DecreaseMoney(htest_spread.first_money))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            _school_info.IncreaseRepute(htest_spread.first_repute);
            Finish();
        }
    }
}
