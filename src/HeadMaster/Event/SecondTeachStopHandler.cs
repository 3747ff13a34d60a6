/*
 * Shows the year-end popup for the span from last year to this year. Either the middle button or
 * the close action calls OnClick, which runs TeachStop on the school and then Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class SecondTeachStopHandler : CommonHandler
    {
        public SecondTeachStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTeachStop"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int to_year = _school_info.TimeManager.CurrentYear;
            // With current year 5 the message gets 4 and 5.
            int from_year = to_year-1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, from_year, to_year));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            // The close action is routed to the same OnClick, so dismissing the popup also stops
            // teaching.
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            _school_info.TeachStop();
            Finish();
        }
    }
}
