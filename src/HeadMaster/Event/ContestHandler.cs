/*
 * Shows the start and end popups of a skill contest. Both read the contest id from the event
 * arguments, using 0 when it is absent, to look up the contest's name and subtitle. Both wire the
 * middle button and a 5-second auto close to OnClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 技能比赛开始通知
    /// 内容占位：{0}比赛名 {1}副标题
    /// </summary>
    public class ContestBeginHandler : CommonHandler
    {
        public ContestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ContestBegin"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int id = info._args.ContainsKey("id") ? int.Parse(info._args["id"].ToString()) : 0;
            StudentCtest conf = ConfManager.Instance.StudentCtests[id];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, conf.name, conf.vice));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }
    }

    /// <summary>
    /// 技能比赛结果：确认或超时都把各年级获奖人数记入班级成绩
    /// 内容占位：{0}比赛名 {1}副标题 {2}获奖总人数
    /// </summary>
    public class ContestEndHandler : CommonHandler
    {
        public ContestEndHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ContestEnd"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int id = info._args.ContainsKey("id") ? int.Parse(info._args["id"].ToString()) : 0;
            // total is only shown in the popup. The recorded counts come from the "info" argument.
            int total = info._args.ContainsKey("total") ? int.Parse(info._args["total"].ToString()) : 0;
            StudentCtest conf = ConfManager.Instance.StudentCtests[id];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, conf.name, conf.vice, total));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            int id = _event_info._args.ContainsKey("id") ? int.Parse(_event_info._args["id"].ToString()) : 0;
            // info maps a grade to its winner count. A grade that GetGradeInfo does not return is
            // skipped.
            Dictionary<int, int> info_dict = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            GradeInfo grade_info;
            foreach (KeyValuePair<int, int> kvp in info_dict)
            {
                grade_info = _school_info.StudentInfo.GetGradeInfo(kvp.Key, true);
                if (grade_info != null)
                {
                    grade_info.CTestData.AddCount(id, kvp.Value);
                }
            }
            // Recomputed once after all grades are updated, so contest prestige includes the new
            // counts and the prestige or level event fires if the total changed.
            _school_info.CalcPrestige();
            Finish();
        }
    }
}
