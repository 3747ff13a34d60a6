/*
 * Reports the results of a finished enrolment period and ends it. OnHandle fills the popup with
 * the fee total, the head count and the counts for the two configured student levels, all read
 * from the school's enrolment info. Confirming or closing the popup calls OnClick, which stops
 * enrolment and finishes the event.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class EnrollStopHandler : CommonHandler
    {
        public EnrollStopHandler(UnityEngine.GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollStop"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int fees = _school_info.EnrollInfo.EnrollFee;
            int count = _school_info.EnrollInfo.EnrollCount;
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            var students = _school_info.EnrollInfo.Students;
            int s_count = 0;
            int a_count = 0;

            // A level with no enrolled students has no key, so its count stays 0 instead of
            // throwing.
            if (students.ContainsKey(s_level))
            {
                s_count = students[s_level];
            }

            if (students.ContainsKey(a_level))
            {
                a_count = students[a_level];
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count,
                ConfManager.Instance.StudentLevels[s_level].name, s_count,
                ConfManager.Instance.StudentLevels[a_level].name, a_count,
                CommonTool.ValueToCStr(fees)));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            // Closing the popup runs the same OnClick, so enrolment stops whichever way the player
            // dismisses it.
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            _school_info.EnrollInfo.StopEnroll();
            Finish();
        }
    }
}
