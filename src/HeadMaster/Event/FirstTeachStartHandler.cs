/*
 * Opens the first-teaching popup for a school year. It sums each grade's tuition and student
 * counts and fills the message with year, student and teacher figures. On the middle button it
 * walks through a course panel for each existing grade. Only when that chain reaches a grade with
 * no data is the summed tuition paid, teaching started and the event finished, so _total_charge
 * must hold its value from OnHandle until the last Callback.
 */
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 第一次授课开始事件处理类
    /// </summary>
    public class FirstTeachStartHandler : CommonHandler
    {
        protected CourseControl _course_control;

        /// <summary>
        /// Tuition summed over all grades in OnHandle and paid out at the end of the Callback
        /// chain.
        /// </summary>
        private int _total_charge;

        public FirstTeachStartHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject course_panel) : base(panel, school, manager)
        {
            _total_charge = 0;
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTeachStart"];
            _course_control = course_panel.GetComponent<CourseControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            // Reset so that handling the event again does not add to the previous sum.
            _total_charge = 0;

            int count, charge_count;
            int scount, acount, s_count, a_count, stu_count;
            int first_count = 0;
            scount = acount = s_count = a_count = stu_count = 0;
            // Grade keys are treated as one above the GradeType index, hence grade - 1.
            foreach (int grade in ConfManager.Instance.StudentGrades.Keys)
            {
                count = CalcCharge(grade - 1, out charge_count, out scount, out acount);
                stu_count += count;
                s_count += scount;
                a_count += acount;
                _total_charge += charge_count;
                if (grade - 1 == (int)GradeType.Junior1)
                {
                    // Keeps the first junior grade's head count for the message; it stays 0 if
                    // that grade has no data.
                    first_count = count;
                }
            }

            int total_count = _school_info.TeacherInfo.TotalCount;
            int tea_scount = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherSLevel"]);
            int tea_acount = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherALevel"]);

            int cur_year = _school_info.TimeManager.CurrentYear;
            int next_year = cur_year + 1;
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                cur_year, next_year,
                first_count, stu_count,
                total_count, ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, s_count,
                ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, a_count,
                ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherSLevel"]].name, tea_scount,
                ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherALevel"]].name, tea_acount,
                CommonTool.ValueToCStr(_total_charge)));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, () =>
            {
                // Starts the course chain at the first junior grade.
                Callback((int)GradeType.Junior1);
            });
        }

        /// <summary>
        /// Recursive step. While the given grade has data, it shows the course panel for the next
        /// grade number and re-enters with that number when the panel calls back. The first grade
        /// lookup that returns null ends the chain and applies the money and the teaching start.
        /// </summary>
        protected virtual void Callback(int grade)
        {
            if (_school_info.StudentInfo.GetGradeInfo(grade, false) != null)
            {
                grade++;
                _course_control.Show(grade, () =>
                {
                    Callback(grade);
                });     
            }
            else
            {
                _school_info.IncreaseMoney(_total_charge);
                _school_info.TeachStart(true);

                Finish();
            }
        }

        /// <summary>
        /// Returns a grade's head count over the levels that have a charge ratio and outputs its
        /// tuition: each level's count times the enrolment charge times its ratio over 100. For
        /// example, 40 students, a charge of 1000 and a ratio of 80 give 40 * 1000 * 80 / 100 =
        /// 32000. A missing grade gives all zeros.
        /// </summary>
        private int CalcCharge(int grade, out int charge, out int scount, out int acount)
        {
            charge = 0;
            scount = acount = 0;

            GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo(grade, false);
            if (grade_info == null)
            {
                return 0;
            }

            long super_charge = 0;
            int count = 0;
            int total_count = 0;
            SchoolLevel school_level = ConfManager.Instance.SchoolLevels[_school_info.Level];
            foreach (KeyValuePair<int, int> pair in school_level.charge_ratios)
            {
                count = grade_info.GetLevelCount(pair.Key);
                total_count += count;
                super_charge = count * _school_info.EnrollInfo.EnrollCharge;
                // Integer division drops any fraction for each level before the sum.
                super_charge = super_charge * pair.Value / 100;
                charge += (int)super_charge;
            }

            // The S and A counts are read directly, whether or not those levels have a charge
            // ratio.
            scount = grade_info.GetLevelCount(ConfManager.Instance.SchoolParams["StudentSLevel"]);
            acount = grade_info.GetLevelCount(ConfManager.Instance.SchoolParams["StudentALevel"]);
            return total_count;
        }
    }
}
