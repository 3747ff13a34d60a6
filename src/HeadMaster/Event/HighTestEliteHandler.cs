/*
 * Shows the exam admission results of the final high grade as one sentence. The sentence lists
 * each university with at least one admitted student and its count, and the event finishes on the
 * middle button or on closing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考出录取结果事件处理类
    /// </summary>
    public class HighTestEliteHandler : CommonHandler
    {
        public HighTestEliteHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestElite"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year, GetAdmitMsg()));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        /// <summary>
        /// Appends the name, the count and a separator for each entry with a positive count, in the
        /// dictionary's enumeration order. No admissions give an empty string.
        /// </summary>
        private string GetAdmitMsg()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<int, int> univ_dict = _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, true).HTestData.UnivDict;
            foreach (KeyValuePair<int, int> pair in univ_dict)
            {
                if (pair.Value > 0)
                {
                    sb.Append(ConfManager.Instance.StudentUnivs[pair.Key].name);
                    sb.Append(pair.Value);
                    sb.Append("人，");
                }
            }
            if (sb.Length > 0)
            {
                // Removes one character, the separator after the last entry.
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
