/*
 * Announces the high test for the High3 grade, reporting its total students and its counts at the
 * two configured levels. Acknowledging or closing the popup starts that grade's test.
 */
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class HighTestBeginHandler : CommonHandler
    {
        public HighTestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestBegin"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int scount;
            int acount;
            int count = CalcCount((int)GradeType.High3, out scount, out acount);
            int year = _school_info.TimeManager.CurrentYear;
            int last_year = year - 1;
            _popup_control.SetTitle(_popup_msg.title);
            // Arguments in order: previous year, current year, total, then the StudentSLevel name
            // and count, then the StudentALevel name and count.
            _popup_control.SetContent(string.Format(_popup_msg.content, last_year, year, count, ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, scount, ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, acount));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        /// <summary>
        /// Returns the grade's total and, through the out values, its counts at the two configured
        /// levels. A grade with no info yields 0 for all three, so the popup still shows.
        /// </summary>
        private int CalcCount(int grade, out int scount, out int acount)
        {
            scount = 0;
            acount = 0;
            GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo(grade, false);

            if (grade_info == null)
            {
                return 0;
            }

            scount = grade_info.GetLevelCount(ConfManager.Instance.SchoolParams["StudentSLevel"]);
            acount = grade_info.GetLevelCount(ConfManager.Instance.SchoolParams["StudentALevel"]);
            return grade_info.TotalCount;
        }

        protected override void OnClick()
        {
            var grade_info = _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, false);

            // A missing grade skips the test start, but the event still finishes.
            if (grade_info != null)
            {
                grade_info.HighTestBegin();
            }

            Finish();
        }
    }
}
