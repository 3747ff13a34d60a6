/*
 * Offers to hire teachers at the level that a given teacher level recommends. The popup names the
 * count, the source level and its recom_level. The left button uses the inherited OnClick. The
 * right button runs OnEmployClick, which decodes the event's "info" Hashtable and appends teachers
 * at recom_level before calling Finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class TeacherRecomHandler : CommonHandler
    {
        public TeacherRecomHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["TeacherRecom"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // A missing "level" or "count" defaults to 0, so level 0's configuration is used.
            int level = info._args.ContainsKey("level") ? int.Parse(info._args["level"].ToString()) : 0;
            int count = info._args.ContainsKey("count") ? int.Parse(info._args["count"].ToString()) : 0;
            TeacherLevel tlevel = ConfManager.Instance.TeacherLevels[level];
            TeacherLevel rlevel = ConfManager.Instance.TeacherLevels[tlevel.recom_level];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count, tlevel.name, rlevel.name));
            _popup_control.SetButton(PopupButton.Left,  _popup_msg.left,  OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEmployClick);
        }

        /// <summary>
        /// Each decoded key is passed to AppendTeacher, which is called as many times as that key's
        /// value. Each teacher's birth year is the current year minus a random age drawn for
        /// recom_level. If "info" isn't a Hashtable, nobody is hired but Finish still runs.
        /// </summary>
        protected virtual void OnEmployClick()
        {
            int level = _event_info._args.ContainsKey("level") ? int.Parse(_event_info._args["level"].ToString()) : 0;
            TeacherLevel tlevel = ConfManager.Instance.TeacherLevels[level];
            Hashtable item = _event_info._args["info"] as Hashtable;
            if (item != null) {
                var info = HashCodeTool.Decode(item);
                foreach (var key in info.Keys) {
                    for (var index = 0; index < info[key]; index++) {
                        int birthday = _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(tlevel.recom_level);
                        _school_info.TeacherInfo.AppendTeacher(tlevel.recom_level, key, birthday);
                    }
                }
            }
            Finish();
        }
    }
}
