/*
 * Shows the popup for the outcome of a school event item and, once it is answered, applies that
 * outcome to the school. OnHandle looks up the result config by the event's "rid", then the item
 * config and the school's stored ThingData for that result id, and picks a category from the
 * result id divided by 100. The button and the close callback both pass the same three captured
 * objects to OnHandleClick. OnHandleClick adds, removes or moves students or teachers, or adds a
 * skill, then applies the result's value effect and calls Finish. Categories 3 to 5 change only
 * that value effect.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class ThingResultHandler : CommonHandler
    {
        public ThingResultHandler(GameObject panel,
                                    SchoolInfo school,
                                    IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ThingResult"];
        }

        /// <summary>
        /// Entry point for an event. It needs a positive "rid" in the event args, which keys the
        /// result table and, through the result's id, the item table and the school's ThingData.
        /// </summary>
        protected override void OnHandle(EventInfo info)
        {
            // A missing "rid" becomes 0. A present one is parsed from its string form, so a
            // non-numeric value makes int.Parse throw instead of falling back to 0.
            int rid = info._args.ContainsKey("rid") ?
                int.Parse(info._args["rid"].ToString()):
                0;
            // A zero or negative id ends the event at once, with no popup, no sound and no change
            // to the school.
            if (rid <= 0)
            {
                Finish();
                return;
            }
            var conf = ConfManager.Instance.ThingResults[rid];
            var item_conf = ConfManager.Instance.ThingItems[conf.id];
            // The result's sound plays as soon as both configs resolve, before any popup text is
            // filled in.
            _popup_control.PlaySound(conf.sound);
            // ThingData is fetched by the result id, the same id that picks the category. Its Args
            // carry the level, subject, grade, count and other values read here and again in
            // OnHandleClick.
            ThingData thing_data = _school_info.ThingInfo.GetThing(conf.id);
            // Integer division by 100 turns the result id into its category, so the last two
            // digits never change which branch runs. For example, id 214 gives 2 (teacher texts
            // and actions) and id 105 gives 1 (student texts and actions).
            switch (conf.id / 100)
            {
                case 1:
                    {
                        // A missing "level" arg is stored as -1 and selects the plain description.
                        // Any other value indexes StudentLevels, and that level's name fills the
                        // description's format slot.
                        int level = thing_data.Args.ContainsKey("level") ?
                            int.Parse(thing_data.Args["level"].ToString()) : -1;
                        if (level < 0)
                        {
                            _popup_control.SetTitle(item_conf.name);
                            _popup_control.SetContent(conf.desc);
                            // The button and closing both run the same OnHandleClick with the
                            // captured configs and ThingData, so dismissing the popup applies the
                            // result exactly as pressing the button does.
                            _popup_control.SetButton(PopupButton.Middle,
                                                        conf.middle,
                                                        delegate {
                                                            OnHandleClick(conf, item_conf, thing_data);
                                                        });
                            _popup_control.SetClose(delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    }, 5);
                        }
                        else
                        {
                            _popup_control.SetTitle(item_conf.name);
                            // Here conf.desc is used as a format string, and its {0} takes the
                            // configured name of the student level stored in ThingData.
                            _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.StudentLevels[level].name));
                            _popup_control.SetButton(PopupButton.Middle,
                                                        conf.middle,
                                                        delegate {
                                                            OnHandleClick(conf, item_conf, thing_data);
                                                        });
                            _popup_control.SetClose(delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    }, 5);
                        }
                        break;
                    }
                case 2:
                    {
                        // Both "level" and "subject" default to -1, but only level decides which
                        // text is shown. With level set, {0} takes the teacher level name and {1}
                        // the subject name.
                        int level = thing_data.Args.ContainsKey("level") ?
                            int.Parse(thing_data.Args["level"].ToString()) : -1;
                        int subject = thing_data.Args.ContainsKey("subject") ?
                            int.Parse(thing_data.Args["subject"].ToString()) : -1;
                        if (level < 0)
                        {
                            _popup_control.SetTitle(item_conf.name);
                            _popup_control.SetContent(conf.desc);
                            _popup_control.SetButton(PopupButton.Middle,
                                                        conf.middle,
                                                        delegate {
                                                            OnHandleClick(conf, item_conf, thing_data);
                                                        });
                            _popup_control.SetClose(delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    }, 5);
                        }
                        else
                        {
                            _popup_control.SetTitle(item_conf.name);
                            _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.TeacherLevels[level].name, ConfManager.Instance.TeachSubjects[subject].name));
                            _popup_control.SetButton(PopupButton.Middle,
                                                        conf.middle,
                                                        delegate {
                                                            OnHandleClick(conf, item_conf, thing_data);
                                                        });
                            _popup_control.SetClose(delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    }, 5);
                        }
                        break;
                    }
                case 3:
                    {
                        _popup_control.SetTitle(item_conf.name);
                        // Category 3 fills {0} with the organ field of the school's current level
                        // config, read from _school_info.Level when the popup opens.
                        _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.SchoolLevels[_school_info.Level].organ));
                        _popup_control.SetButton(PopupButton.Middle,
                                                    conf.middle,
                                                    delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    });
                        _popup_control.SetClose(delegate {
                                                    OnHandleClick(conf, item_conf, thing_data);
                                                }, 5);
                        break;
                    }
                case 4:
                    {
                        // Categories 4, 5 and 6 pass the description to SetContent without
                        // string.Format, so its text is shown as written, braces included.
                        _popup_control.SetTitle(item_conf.name);
                        _popup_control.SetContent(conf.desc);
                        _popup_control.SetButton(PopupButton.Middle,
                                                    conf.middle,
                                                    delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    });
                        _popup_control.SetClose(delegate {
                                                    OnHandleClick(conf, item_conf, thing_data);
                                                }, 5);
                        break;
                    }
                case 5:
                    {
                        _popup_control.SetTitle(item_conf.name);
                        _popup_control.SetContent(conf.desc);
                        _popup_control.SetButton(PopupButton.Middle,
                                                    conf.middle,
                                                    delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    });
                        _popup_control.SetClose(delegate {
                                                    OnHandleClick(conf, item_conf, thing_data);
                                                }, 5);
                        break;
                    }
                case 6:
                    {
                        _popup_control.SetTitle(item_conf.name);
                        _popup_control.SetContent(conf.desc);
                        _popup_control.SetButton(PopupButton.Middle,
                                                    conf.middle,
                                                    delegate {
                                                        OnHandleClick(conf, item_conf, thing_data);
                                                    });
                        _popup_control.SetClose(delegate {
                                                    OnHandleClick(conf, item_conf, thing_data);
                                                }, 5);
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies the chosen result once the popup is answered. The switch changes the roster for
        /// categories 1, 2 and 6. Every path, including a break taken on missing args, still
        /// reaches the value effect and Finish below.
        /// </summary>
        protected void OnHandleClick(ThingResult conf,
                                        ThingItem item_conf,
                                        ThingData thing_data)
        {
            switch(conf.id / 100)
            {
                case 1:
                    {
                        // Each arg missing from ThingData.Args becomes -1. Only a negative level
                        // stops the student change, so a missing count or skill is passed on as
                        // -1.
                        int grade = thing_data.Args.ContainsKey("grade") ?
                                    int.Parse(thing_data.Args["grade"].ToString()) :
                                    -1;
                        int level = thing_data.Args.ContainsKey("level") ?
                                    int.Parse(thing_data.Args["level"].ToString()) :
                                    -1;
                        int count = thing_data.Args.ContainsKey("count") ?
                                    int.Parse(thing_data.Args["count"].ToString()) :
                                    -1;
                        int skill = thing_data.Args.ContainsKey("skill") ?
                                    int.Parse(thing_data.Args["skill"].ToString()) :
                                    -1;
                        if (level < 0) break;

                        // The stored int is cast straight to StudentSkill, and a -1 from a missing
                        // arg is cast the same way.
                        StudentSkill student_skill = (StudentSkill)skill;
                        // The false argument is passed through to GetGradeInfo as is. When no
                        // grade info comes back, the student change is skipped but the value
                        // effect still applies.
                        GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo(grade, false);
                        if (grade_info == null) break;
                        StudentLevel sconf = ConfManager.Instance.StudentLevels[level];
                        // Only the sign of add_flag matters here. A positive flag appends count
                        // students of this grade, level and skill, a negative one removes them,
                        // and zero leaves the roster unchanged. This step runs before the level
                        // move below.
                        if (conf.add_flag > 0) // 增加
                        {
                            _school_info.StudentInfo.AppendStudent(grade, level, student_skill, count);
                        }
                        else if (conf.add_flag < 0) // 减少
                        {
                            _school_info.StudentInfo.RemoveStudent(grade, level, student_skill, count);
                        }
                        // The sign of up_flag moves count students of this level and skill to
                        // up_next or down_next, both taken from the StudentLevels entry of the
                        // original level. The move goes through grade_info, not StudentInfo.
                        if (conf.up_flag > 0) // 升级
                        {
                            grade_info.UpgradeStudent(level, sconf.up_next, student_skill, count);
                        }
                        else if (conf.up_flag < 0) // 降级
                        {
                             grade_info.UpgradeStudent(level, sconf.down_next, student_skill, count);
                        }
                        break;
                    }
                case 2:
                    {
                        int subject = thing_data.Args.ContainsKey("subject") ?
                                        int.Parse(thing_data.Args["subject"].ToString()) :
                                        -1;
                        int level = thing_data.Args.ContainsKey("level") ?
                                        int.Parse(thing_data.Args["level"].ToString()) :
                                        -1;
                        int count = thing_data.Args.ContainsKey("count") ?
                                        int.Parse(thing_data.Args["count"].ToString()) :
                                        -1;
                        int birth = thing_data.Args.ContainsKey("birth") ?
                                        int.Parse(thing_data.Args["birth"].ToString()) :
                                        -1;
                        if (level < 0 || subject < 0) break;
                        TeacherInfo teacher_info = _school_info.TeacherInfo;
                        TeacherLevel tconf = ConfManager.Instance.TeacherLevels[level];
                        // Teachers change one per iteration, not in bulk. A count of 3 with a
                        // positive add_flag calls AppendTeacher three times, while a missing count
                        // (-1) or 0 runs no iteration and leaves only the value effect.
                        for (int i = 0; i < count; ++i)
                        {
                            if (conf.add_flag > 0) // 增加
                            {
                                // birth is -1 when the arg is missing and is passed on unchanged.
                                teacher_info.AppendTeacher(level, subject, birth);
                            }
                            else if (conf.add_flag < 0) // 减少
                            {
                                teacher_info.RemoveTeacher(level, subject);
                            }
                            // Within the same iteration, after the add or remove, one teacher of
                            // this level and subject moves to tconf.up_next or down_next.
                            if (conf.up_flag > 0) // 升级
                            {
                                teacher_info.UpgradeTeacher(level, tconf.up_next, subject);
                            }
                            else if (conf.up_flag < 0) // 降级
                            {
                                teacher_info.UpgradeTeacher(level, tconf.down_next, subject);
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        // Category 6 does not read ThingData. The item config's skill receives
                        // add_flag itself, so its size, not just its sign, is passed on.
                        _school_info.StudentInfo.AddSkill(item_conf.skill, conf.add_flag);
                        break;
                    }
            }
            // 改变
            _school_info.AddValue(conf.effect_type, conf.effect_value);
            // Finish comes after both the roster change and the value effect, for every category,
            // including those with no branch in the switch.
            Finish();
        }
    }
}
