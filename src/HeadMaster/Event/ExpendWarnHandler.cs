/*
 * Warns about upcoming expenses for the current month and offers three buttons. The budget and
 * sponsor buttons each open their panel while the warning stays up. The middle button sets
 * ExpendFlag and finishes the event.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class ExpendWarnHandler : CommonHandler
    {
        BudgetControl _budget_control;
        SponsorControl _sponsor_control;

        public ExpendWarnHandler(
            UnityEngine.GameObject panel,
            SchoolInfo school,
            IEventManager manager,
            UnityEngine.GameObject budget_panel,
            UnityEngine.GameObject sponsor_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ExpendWarn"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
            _sponsor_control = sponsor_panel.GetComponent<SponsorControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            _popup_control.SetTitle(_popup_msg.title);
            // The current month is the only value formatted into the message.
            _popup_control.SetContent(string.Format(_popup_msg.content, _school_info.TimeManager.CurrentMonth));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnBudgetClick);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnSponsorClick);
        }

        void OnBudgetClick()
        {
            _budget_control.Show(null);
        }

        /// <summary>
        /// Only this path finishes the event. The budget and sponsor buttons leave it pending until
        /// the player returns and acknowledges.
        /// </summary>
        protected override void OnClick()
        {
            _school_info.ExpendFlag = true;
            Finish();
        }

        void OnSponsorClick()
        {
            _sponsor_control.Show(null);
        }
    }
}
