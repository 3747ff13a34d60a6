/*
 * Shows the outcome popup for a school activity after the player has answered whether to hold it.
 * OnHandle reads the activity id (0 when absent), looks up its SchoolActive entry and picks the
 * declined or the held branch from the value ActivityInfo holds for that id. Each branch plays the
 * configured sound and sets the title and text. It wires one middle button, plus SetClose with 5,
 * to the same callback, which adds the configured effect to the school, rewrites the activity's
 * stored value and calls Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HeadMaster.Base;
using HeadMaster.Data;

namespace HeadMaster {
    namespace Event {
        public class ActiveHoldHandler : CommonHandler {
            public ActiveHoldHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager) {
                _popup_msg = Conf.ConfManager.Instance.PopupMsgs["ActiveHold"];
            }

            protected override void OnHandle(EventInfo info) {
                int id = !info._args.ContainsKey("id") ? 0 : int.Parse(info._args["id"].ToString());
                Conf.SchoolActive conf = Conf.ConfManager.Instance.SchoolActives[id];

                // Only a stored value equal to NHold takes the declined branch; Hold and any other
                // value, including a keep_days count written earlier, show the held outcome.
                if (_school_info.ActivityInfo.GetActive(id) == (int)ActivityHold.NHold) {
                    NHoldHandle(conf);
                } else {
                    HoldHandle(conf);
                }
            }

            protected void NHoldHandle(Conf.SchoolActive conf) {
                _popup_control.PlaySound(conf.nhold_sound);
                _popup_control.SetTitle(conf.name);
                _popup_control.SetContent(conf.nhold_desc);
                _popup_control.SetButton(PopupButton.Middle, conf.nhold_middle, delegate () {
                    OnNHoldClick(conf);
                });
                // The close callback matches the button, so the declined effect is applied
                // whichever way the popup ends.
                _popup_control.SetClose(delegate () { OnNHoldClick(conf); }, 5);
            }

            protected void HoldHandle(Conf.SchoolActive conf) {
                _popup_control.PlaySound(conf.hold_sound);

                // The fee is read only for display in the text; this handler charges nothing.
                int total_fee = _school_info.GetMoney(conf.money_type);
                ActivityType type = (ActivityType)conf.type;
                switch (type) {
                    case ActivityType.SchoolAt:
                        {
                            // The donation is generated once per popup and captured by both
                            // callbacks, so the amount shown as {2} is the amount added to the
                            // school in place of hold_effect.
                            int get_money = _school_info.StudentInfo.GenerateDonate();
                            _popup_control.SetTitle(conf.name);
                            _popup_control.SetContent(string.Format(conf.hold_desc, _school_info.TimeManager.CurrentYear, CommonTool.ValueToCStr(total_fee), CommonTool.ValueToCStr(get_money)));
                            _popup_control.SetButton(PopupButton.Middle, conf.hold_middle, delegate ()
                            {
                                OnHoldClick(conf, get_money);
                            });
                            _popup_control.SetClose(delegate () { OnHoldClick(conf, get_money); }, 5);
                            break;
                        }
                    case ActivityType.StudentAt:
                        {
                            int year_last;
                            int year_this;
                            // Same year pair as the question popup: year_flag 1 gives the current
                            // and next year, otherwise the previous and current year.
                            if (conf.year_flag == 1)
                            {
                                year_last = _school_info.TimeManager.CurrentYear;
                                year_this = year_last + 1;
                            }
                            else
                            {
                                year_this = _school_info.TimeManager.CurrentYear;
                                year_last = year_this - 1;
                            }

                            _popup_control.SetTitle(conf.name);
                            _popup_control.SetContent(string.Format(conf.hold_desc, year_last, year_this, CommonTool.ValueToCStr(total_fee)));
                            _popup_control.SetButton(PopupButton.Middle, conf.hold_middle, delegate ()
                            {
                                OnHoldClick(conf);
                            });
                            _popup_control.SetClose(delegate () { OnHoldClick(conf); }, 5);
                            break;
                        }
                    // Teacher and holiday outcomes show hold_desc unformatted.
                    case ActivityType.TeacherAt:
                        _popup_control.SetTitle(conf.name);
                        _popup_control.SetContent(conf.hold_desc);
                        _popup_control.SetButton(PopupButton.Middle, conf.hold_middle, delegate ()
                        {
                            OnHoldClick(conf);
                        });
                        _popup_control.SetClose(delegate () { OnHoldClick(conf); }, 5);
                        break;
                    case ActivityType.HolidayAt:
                        _popup_control.SetTitle(conf.name);
                        _popup_control.SetContent(conf.hold_desc);
                        _popup_control.SetButton(PopupButton.Middle, conf.hold_middle, delegate ()
                        {
                            OnHoldClick(conf);
                        });
                        _popup_control.SetClose(delegate () { OnHoldClick(conf); }, 5);
                        break;
                }
            }

            /// <summary>
            /// Applies the declined effect and stores NHold again for the activity.
            /// </summary>
            protected void OnNHoldClick(Conf.SchoolActive conf) {
                _school_info.AddValue(conf.effect_type, conf.nhold_effect);
                _school_info.ActivityInfo.SetActive(conf.id, (int)ActivityHold.NHold);
                Finish();
            }

            /// <summary>
            /// Applies the configured hold_effect and stores keep_days in the same per-activity
            /// slot that held the ActivityHold value.
            /// </summary>
            protected void OnHoldClick(Conf.SchoolActive conf) {
                _school_info.AddValue(conf.effect_type, conf.hold_effect);
                _school_info.ActivityInfo.SetActive(conf.id, conf.keep_days);
                Finish();
            }

            /// <summary>
            /// Overload used for SchoolAt: adds the given donation amount under effect_type in
            /// place of hold_effect, then stores keep_days the same way.
            /// </summary>
            protected void OnHoldClick(Conf.SchoolActive conf, int value) {
                _school_info.AddValue(conf.effect_type, value);
                _school_info.ActivityInfo.SetActive(conf.id, conf.keep_days);
                Finish();
            }

        }
    }
}
