/*
 * Shows the outcome of one enrolment round passed in the event arguments and lets the player
 * decline or accept it. OnHandle and OnEnrollClick each parse the same "fees", "count" and "info"
 * arguments. OnEnrollClick reads them from the stored event info because it runs later, as a
 * button callback. Accepting records the round, adds the fees to the school's money and appends
 * the new students level by level before finishing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class EnrollWorkHandler : CommonHandler
    {
        public EnrollWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollWork"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // A missing argument counts as 0, while a present but non-numeric one makes int.Parse
            // throw.
            int fees = !info._args.ContainsKey("fees") ? 0 : int.Parse(info._args["fees"].ToString());
            int count = !info._args.ContainsKey("count") ? 0 : int.Parse(info._args["count"].ToString());
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> students = null;

            if (info._args.ContainsKey("info"))
            {
                // The "info" argument holds per-level student counts as a Hashtable, decoded here
                // to a level-to-count map. Without it the map is empty and the level text below
                // comes out blank.
                students = HashCodeTool.Decode(info._args["info"] as Hashtable);
            }
            else
            {
                students = new Dictionary<int, int>();
            }

            StringBuilder data = new StringBuilder();

            // Walks the configured levels rather than the map, so entries appear in configuration
            // order and keys absent from the configuration are left out of the text.
            foreach (StudentLevel level in ConfManager.Instance.StudentLevels.Values)
            {
                if (students.ContainsKey(level.level))
                {
                    data.Append(level.name);
                    data.Append("学生");
                    data.Append(students[level.level]);
                    data.Append("名");
                    data.Append("、");
                }
            }

            if (data.Length > 0)
            {
                // Each entry ends with a one-character separator, so removing the last character
                // drops only the separator after the final entry.
                data.Remove(data.Length - 1, 1);
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count, data.ToString(), CommonTool.ValueToCStr(fees)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }

        protected void OnEnrollClick()
        {
            int fees = !_event_info._args.ContainsKey("fees") ? 0 : int.Parse(_event_info._args["fees"].ToString());
            int count = !_event_info._args.ContainsKey("count") ? 0 : int.Parse(_event_info._args["count"].ToString());
            Dictionary<int, int> students = null;

            if (_event_info._args.ContainsKey("info"))
            {
                students = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            }
            else
            {
                students = new Dictionary<int, int>();
            }

            _school_info.EnrollInfo.EnrollStat(students, fees, count);
            _school_info.IncreaseMoney(fees);

            foreach (KeyValuePair<int, int> info in students)
            {
                _school_info.StudentInfo.AppendStudent(0, info.Key, StudentSkill.None, info.Value);
            }

            Finish();
        }
    }
}
