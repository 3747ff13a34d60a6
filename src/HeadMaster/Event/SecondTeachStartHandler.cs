/*
 * Shows the popup that opens a teaching year, then walks the player through one course panel per
 * grade before starting teaching. OnHandle totals students over the configured grades and counts
 * the two student levels and two teacher levels named in SchoolParams. Its middle button starts a
 * Callback chain: each course panel gets a continuation that shows the next grade. When a grade
 * has no GradeInfo, the chain runs TeachStart and then Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    public class SecondTeachStartHandler : CommonHandler
    {
        /// <summary>
        /// Course panel component taken from the constructor's panel; Callback shows it again for
        /// each grade in turn.
        /// </summary>
        protected CourseControl _course_control;

        public SecondTeachStartHandler(GameObject panel, Data.SchoolInfo school, IEventManager manager, GameObject course_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTeachStart"];
            _course_control = course_panel.GetComponent<CourseControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            // A grade missing from StudentInfo adds 0 to all three sums, because CalcCount zeroes
            // its outputs and returns 0.
            int scount, acount;
            int stotal = 0;
            int ssum = 0;
            int asum = 0;
            foreach (int grade in ConfManager.Instance.StudentGrades.Keys) {
                stotal += CalcCount(grade, out scount, out acount);
                ssum += scount;
                asum += acount;
            }
            int tcount = _school_info.TeacherInfo.TotalCount;
            int tea_scount = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherSLevel"]);
            int tea_acount = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherALevel"]);
            int to_year = _school_info.TimeManager.CurrentYear;
            // The template gets the span as from_year and to_year, so current year 5 gives 4 and
            // 5.
            int from_year = to_year-1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                from_year, to_year, stotal, tcount, 
                ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, ssum, 
                ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, asum, 
                ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherSLevel"]].name, tea_scount, 
                ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherALevel"]].name, tea_acount));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, () => Callback(0));
        }

        /// <summary>
        /// Increments before checking, so Callback(0) shows grade 1, and that panel's continuation
        /// calls Callback(1) to reach grade 2. The first grade number with no GradeInfo ends the
        /// chain, even if higher grades exist.
        /// </summary>
        protected virtual void Callback(int grade)
        {
            grade++;
            if (_school_info.StudentInfo.GetGradeInfo(grade) != null) {
                _course_control.Show(grade, () => Callback(grade));
            }
            else {
                _school_info.TeachStart();
                Finish();
            }
        }

        /// <summary>
        /// Returns the grade's TotalCount and writes the two level counts to the out values, which
        /// start at zero.
        /// </summary>
        private int CalcCount(int grade, out int scount, out int acount)
        {
            scount = 0;
            acount = 0;
            Data.GradeInfo ginfo = _school_info.StudentInfo.GetGradeInfo(grade);
            if (ginfo == null) {
                return 0;
            }
            else {
                scount = ginfo.GetLevelCount(ConfManager.Instance.SchoolParams["StudentSLevel"]);
                acount = ginfo.GetLevelCount(ConfManager.Instance.SchoolParams["StudentALevel"]);
                return ginfo.TotalCount;
            }
        }
    }
}
