/*
 * Announces the fixed sponsorship for the school's level. It pays the amount out when the popup's
 * middle button is pressed or the popup is closed, then finishes the event.
 */
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 固定赞助处理类
    /// </summary>
    public class FixedSponsorHandler : CommonHandler
    {
        public FixedSponsorHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FixedSponsor"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int money = ConfManager.Instance.SchoolLevels[_school_info.Level].fixed_sponsor;

            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year, CommonTool.ValueToCStr(money)));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            // The amount is looked up again at click time, so it follows the school level at that
            // moment and matches the shown figure as long as the level has not changed in between.
            int money = ConfManager.Instance.SchoolLevels[_school_info.Level].fixed_sponsor;
            _school_info.IncreaseMoney(money);

            Finish();
        }
    }
}
