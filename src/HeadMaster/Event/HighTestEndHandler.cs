/*
 * Announces the end of the exam. Confirming or closing runs the final high grade's end-of-exam
 * step and refreshes the student counts before finishing.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考结束事件处理类
    /// </summary>
    public class HighTestEndHandler : CommonHandler
    {
        public HighTestEndHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestEnd"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            // This lookup can return null, so the end step is skipped when there is no final high
            // grade, while RefreshCount still runs.
            GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, false);
            if (grade_info != null)
            {
                grade_info.HighTestEnd();
            }
            // Counts are refreshed after the grade update so they reflect it.
            _school_info.StudentInfo.RefreshCount();
            Finish();
        }
    }
}
