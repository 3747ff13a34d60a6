/*
 * Announces a student medal whose id comes from the event arguments. On the middle button, it adds
 * one of that medal to the school's medal data and recalculates prestige before finishing.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 学生特长颁发事件处理类
    /// </summary>
    public class MedalIssueHandler : CommonHandler
    {
        public MedalIssueHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["MedalIssue"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int id = info._args.ContainsKey("id") ? int.Parse(info._args["id"].ToString()) : 0;
            StudentMedal student_medal = ConfManager.Instance.StudentMedals[id];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                student_medal.name));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // The id is read again from the stored event, with 0 when it is missing. Prestige is
            // recalculated after the count changes so it includes the new medal.
            int id = _event_info._args.ContainsKey("id") ? int.Parse(_event_info._args["id"].ToString()) : 0;
            _school_info.StudentInfo.MedalData.AddCount(id, 1);
            _school_info.CalcPrestige();

            Finish();
        }
    }
}
