/*
 * Shows the end-of-first-teaching popup with the past and current year. The middle button or
 * closing the popup calls TeachStop on the school before finishing the event.
 */
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 第一次授课结束事件处理类
    /// </summary>
    public class FirstTeachStopHandler : CommonHandler
    {
        public FirstTeachStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTeachStop"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // The current year is the second year of the span, so the popup shows CurrentYear - 1
            // and CurrentYear.
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            _school_info.TeachStop();
            Finish();
        }
    }
}
