/*
 * Shows the question popup for a school activity event and records the player's answer. OnHandle
 * reads the activity id from the event arguments, looks up its SchoolActive entry and fills the
 * popup title and text for the activity type. It wires three buttons: the left declines, the
 * middle opens a budget or state panel without answering, and the right pays the fee and marks the
 * activity held. Both answering paths store an ActivityHold value through ActivityInfo.SetActive
 * and then call Finish; the middle button and a failed payment leave the popup open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HeadMaster.Base;
using HeadMaster.Data;

namespace HeadMaster
{
    namespace Event
    {
        public class ActiveAskHandler : CommonHandler
        {
            /// <summary>
            /// Panels opened by the middle button; their components are fetched once, in the
            /// constructor.
            /// </summary>
            private BudgetControl _budget_control;
            private SstateControl _state_control;

            public ActiveAskHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel, GameObject state_panel) : base(panel, school, manager)
            {
                _popup_msg = Conf.ConfManager.Instance.PopupMsgs["ActiveAsk"];
                _budget_control = budget_panel.GetComponent<BudgetControl>();
                _state_control = state_panel.GetComponent<SstateControl>();
            }

            protected override void OnHandle(EventInfo info)
            {
                // A missing "id" argument falls back to activity 0; a value whose text is not an
                // integer makes int.Parse throw.
                int id = !info._args.ContainsKey("id") ? 0 : int.Parse(info._args["id"].ToString());
                Conf.SchoolActive conf = Conf.ConfManager.Instance.SchoolActives[id];

                // The fee is read once here and captured by the right button's closure, so the
                // amount shown and the amount charged match.
                int total_fee = _school_info.GetMoney(conf.money_type);
                ActivityType type = (ActivityType)conf.type;

                switch (type)
                {
                    case ActivityType.SchoolAt:
                        _popup_control.SetTitle(conf.name);
                        // For this type the text gets the current year as {0} and the fee as {1}.
                        _popup_control.SetContent(string.Format(conf.ask_desc, _school_info.TimeManager.CurrentYear, CommonTool.ValueToCStr(total_fee)));
                        _popup_control.SetButton(PopupButton.Left, conf.ask_left, delegate ()
                        {
                            OnNHoldClick(id);
                        });
                        _popup_control.SetButton(PopupButton.Middle, conf.ask_middle, OnBudgetClick);
                        _popup_control.SetButton(PopupButton.Right, conf.ask_right, delegate () { OnHoldClick(id, total_fee); });
                        break;
                    case ActivityType.StudentAt:
                        {
                            int year_last;
                            int year_this;
                            // year_flag 1 names the current and the next year, and any other value
                            // names the previous and the current year. With current year 5 that
                            // gives 5 and 6, or 4 and 5, passed as {0} and {1} with the fee as
                            // {2}.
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
                            _popup_control.SetContent(string.Format(conf.ask_desc, year_last, year_this, CommonTool.ValueToCStr(total_fee)));
                            _popup_control.SetButton(PopupButton.Left, conf.ask_left, delegate ()
                            {
                                OnNHoldClick(id);
                            });
                            _popup_control.SetButton(PopupButton.Middle, conf.ask_middle, OnBudgetClick);
                            _popup_control.SetButton(PopupButton.Right, conf.ask_right, delegate () { OnHoldClick(id, total_fee); });
                            break;
                        }
                    case ActivityType.TeacherAt:
                        _popup_control.SetTitle(conf.name);
                        // Teacher activities show only the fee, as {0}.
                        _popup_control.SetContent(string.Format(conf.ask_desc, CommonTool.ValueToCStr(total_fee)));
                        _popup_control.SetButton(PopupButton.Left, conf.ask_left, delegate ()
                        {
                            OnNHoldClick(id);
                        });
                        _popup_control.SetButton(PopupButton.Middle, conf.ask_middle, OnBudgetClick);
                        _popup_control.SetButton(PopupButton.Right, conf.ask_right, delegate () { OnHoldClick(id, total_fee); });
                        break;
                    case ActivityType.HolidayAt:
                        _popup_control.SetTitle(conf.name);
                        // Holiday text is shown unformatted, so no fee appears, yet the right
                        // button still charges total_fee; here the middle button opens the state
                        // panel instead of the budget.
                        _popup_control.SetContent(conf.ask_desc);
                        _popup_control.SetButton(PopupButton.Left, conf.ask_left, delegate ()
                        {
                            OnNHoldClick(id);
                        });
                        _popup_control.SetButton(PopupButton.Middle, conf.ask_middle, OnStateClick);
                        _popup_control.SetButton(PopupButton.Right, conf.ask_right, delegate () { OnHoldClick(id, total_fee); });
                        break;
                }
            }

            /// <summary>
            /// Declining stores NHold for the activity and ends the event.
            /// </summary>
            protected void OnNHoldClick(int id)
            {
                _school_info.ActivityInfo.SetActive(id, (int)ActivityHold.NHold);
                Finish();
            }

            protected void OnBudgetClick()
            {
                _budget_control.Show();
            }

            protected void OnStateClick()
            {
                _state_control.Show();
            }

            /// <summary>
            /// Charges the fee first. When DecreaseMoney returns false, a prompt is shown and the
            /// popup stays open with nothing recorded, so the player can choose again.
            /// </summary>
            protected void OnHoldClick(int id, int fee)
            {
                if (!_school_info.DecreaseMoney(fee))
                {
                    _popup_control.SetPrompt(Conf.ConfManager.Instance.PromptKeys["MoneyLess"]);
                    return;
                }
                _school_info.ActivityInfo.SetActive(id, (int)ActivityHold.Hold);
                Finish();

            }
        }
    }
}
