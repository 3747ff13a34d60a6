/*
 * Announces students dropping a study level and applies the drops when the popup is dismissed. The
 * event's "info" list holds Hashtables with "grade", "level", "skill" and an optional "count" that
 * defaults to 1. OnHandle merges the counts per level into one sentence. OnClick reads the same
 * list again from _event_info and moves each entry's students to that level's down_next, charging
 * study points per student. Errors in either method are logged rather than thrown, and OnClick
 * still calls Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class StudyDownWorkHandler : CommonHandler
    {
        public StudyDownWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["StudyDownWork"];
        }

        protected override void OnHandle(EventInfo info)
        {
            StringBuilder b = new StringBuilder();
            try {
                int level, count;
                Hashtable item;
                // Per-level totals across grades: items {level 3} and {level 3, count 2} give
                // uinfo[3] = 3.
                Dictionary<int, int> uinfo = new Dictionary<int, int>();
                ArrayList list = info._args["info"] as ArrayList;
                if (list != null) {
                    foreach (object obj in list) {
                        item = obj as Hashtable;
                        level = int.Parse(item["level"].ToString());
                        count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
                        if (uinfo.ContainsKey(level)) {
                            uinfo[level] += count;
                        }
                        else {
                            uinfo[level] = count;
                        }
                    }
                }
                StudentLevel slevel;
                // Each level adds one clause with the count, the level's name and the name of its
                // down_next level, followed by a list separator.
                foreach (KeyValuePair<int, int> key in uinfo)
                {
                    slevel = ConfManager.Instance.StudentLevels[key.Key];
                    b.Append(key.Value);
                    b.Append("名");
                    b.Append(slevel.name);
                    b.Append("学生下降到");
                    b.Append(ConfManager.Instance.StudentLevels[slevel.down_next].name);
                    b.Append("、");
                }
                // Turns the trailing separator into a full stop. With an empty or missing list,
                // the start index is -1 and Replace throws; the catch logs it and the template
                // gets an empty string.
                b.Replace('、', '。', b.Length-1, 1);
            }
            catch (Exception e) {
                Debug.LogError(e.Message);
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, b.ToString()));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            try {
                GradeInfo grade_info;
                Hashtable item;
                StudentLevel slevel;
                int level, skill, grade, count;
                ArrayList list = _event_info._args["info"] as ArrayList;
                if (list != null) {
                    foreach (object obj in list) {
                        item = obj as Hashtable;
                        grade = int.Parse(item["grade"].ToString());
                        level = int.Parse(item["level"].ToString());
                        skill = int.Parse(item["skill"].ToString());
                        // A missing "count" means one student.
                        count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
                        slevel = ConfManager.Instance.StudentLevels[level];
                        grade_info = _school_info.StudentInfo.GetGradeInfo(grade);
                        // Items for a grade with no GradeInfo are skipped. An exception stops the
                        // remaining items, but Finish below still runs.
                        if (grade_info != null) {
                            grade_info.UpgradeStudent(level, slevel.down_next, (StudentSkill)skill, count);
                            // Charges down_limit per moved student, e.g. down_limit 50 and count 2
                            // use 100 points.
                            grade_info.UseStudyPoint(level, slevel.down_limit*count);
                        }
                    }
                }
            }
            catch (Exception e) {
                Debug.LogError(e.Message);
            }
            Finish();
        }
    }
}
