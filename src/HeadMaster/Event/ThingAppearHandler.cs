/*
 * Presents a configured incident ("thing") and records how the player dealt with it. The hundreds
 * digit of the event's "id" picks which values fill the ThingItem description. The left button
 * ignores the incident at no cost. The right button pays or receives use_money. The optional
 * middle button opens the budget panel or the tstate panel without ending the event. OnHandleClick
 * settles the money, stores the choice in the thing's Args["handle"] and finishes; if the school
 * can't pay, it shows a prompt and the popup stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class ThingAppearHandler : CommonHandler
    {
        /// <summary>
        /// Panel components opened by the optional middle button; they are shown alongside the
        /// popup without finishing it.
        /// </summary>
        private BudgetControl _budget_control;
        private TstateControl _tstate_control;

        public ThingAppearHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject budget_panel, GameObject tstate_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ThingAppear"];
            _budget_control = budget_panel.GetComponent<BudgetControl>();
            _tstate_control = tstate_panel.GetComponent<TstateControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            // A missing "id" becomes 0, which is still looked up in ThingItems.
            int id = info._args.ContainsKey("id") ? int.Parse(info._args["id"].ToString()) : 0;
            ThingItem conf = ConfManager.Instance.ThingItems[id];

            _popup_control.PlaySound(conf.sound);
            // Only the displayed amount is made positive; the right button still passes the signed
            // use_money, so -300 shows as 300 but gives money back.
            int use_money = conf.use_money > 0 ? conf.use_money : -conf.use_money;

            // The hundreds digit selects the branch, e.g. id 215 gives 2. Ids outside 100–699 hit
            // default and set no title, content or buttons.
            switch (id/100) {
            case 1: // student
				int student_level = info._args.ContainsKey("level") ? int.Parse(info._args["level"].ToString()) : -1;
                // Without a "level" argument the description is formatted with the amount only;
                // with one, the student level's name comes first.
                if (student_level < 0) {
                    _popup_control.SetTitle(conf.name);
                    _popup_control.SetContent(string.Format(conf.desc, CommonTool.ValueToCStr(use_money)));
                    _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                    // The middle button exists only when the item configures a label for it.
                    if (conf.handle_middle != string.Empty) {
                        _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                    }
                    _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                }
                else {
                    _popup_control.SetTitle(conf.name);
                    _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.StudentLevels[student_level].name, CommonTool.ValueToCStr(use_money)));
                    _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                    if (conf.handle_middle != string.Empty) {
                        _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                    }
                    _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                }
                break;
            case 2: // teacher
				int teacher_level = info._args.ContainsKey("level") ? int.Parse(info._args["level"].ToString()) : -1;
                int subject = info._args.ContainsKey("subject") ? int.Parse(info._args["subject"].ToString()) : -1;
                // Without a "level" argument only the amount is shown. With one, the teacher
                // level's name and the "subject" entry's name come before the amount.
                if (teacher_level < 0) {
                    _popup_control.SetTitle(conf.name);
                    _popup_control.SetContent(string.Format(conf.desc, CommonTool.ValueToCStr(use_money)));
                    _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                    if (conf.handle_middle != string.Empty) {
                        // A positive have_flag sends the middle button to the tstate panel instead
                        // of the budget panel.
                        if (conf.have_flag > 0) {
                            _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnTstateClick);
                        }
                        else {
                            _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                        }
                    }
                    _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                }
                else {
                    _popup_control.SetTitle(conf.name);
                    _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.TeacherLevels[teacher_level].name, ConfManager.Instance.TeachSubjects[subject].name, CommonTool.ValueToCStr(use_money)));
                    _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                    if (conf.handle_middle != string.Empty) {
                        if (conf.have_flag > 0) {
                            _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnTstateClick);
                        }
                        else {
                            _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                        }
                    }
                    _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                }
                break;
            case 3: // school
                _popup_control.SetTitle(conf.name);
                // The school branch fills the first slot with the organ name for the school's
                // current level.
                _popup_control.SetContent(string.Format(conf.desc, ConfManager.Instance.SchoolLevels[_school_info.Level].organ, CommonTool.ValueToCStr(use_money)));
                _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                if (conf.handle_middle != string.Empty) {
                    _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                }
                _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                break;
            case 4:
                _popup_control.SetTitle(conf.name);
                _popup_control.SetContent(string.Format(conf.desc, CommonTool.ValueToCStr(use_money)));
                _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                if (conf.handle_middle != string.Empty) {
                    _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                }
                _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                break;
            case 5:
                _popup_control.SetTitle(conf.name);
                _popup_control.SetContent(string.Format(conf.desc, CommonTool.ValueToCStr(use_money)));
                _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                if (conf.handle_middle != string.Empty) {
                    _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                }
                _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                break;
            case 6:
                _popup_control.SetTitle(conf.name);
                _popup_control.SetContent(string.Format(conf.desc, CommonTool.ValueToCStr(use_money)));
                _popup_control.SetButton(PopupButton.Left, conf.handle_left, () => OnHandleClick(id, 0, -1));
                if (conf.handle_middle != string.Empty) {
                    _popup_control.SetButton(PopupButton.Middle, conf.handle_middle, OnBudgetClick);
                }
                _popup_control.SetButton(PopupButton.Right, conf.handle_right, () => OnHandleClick(id, conf.use_money, 1));
                break;
            default:
                break;
            }
        }

        protected void OnBudgetClick()
        {
            _budget_control.Show();
        }
        protected void OnTstateClick()
        {
            _tstate_control.Show();
        }

        /// <summary>
        /// Money moves before the choice is recorded. The left button passes fee 0, so
        /// IncreaseMoney(0) runs and handle becomes -1. A fee of -200 adds 200. A positive fee that
        /// DecreaseMoney can't cover shows the MoneyLess prompt and returns before Finish, so the
        /// player can choose again.
        /// </summary>
        protected void OnHandleClick(int id, int fee, int handle)
        {
            if (fee <= 0) {
                _school_info.IncreaseMoney(-fee);
            }
            else if (!_school_info.DecreaseMoney(fee)) {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            // The choice is stored on the thing itself, as -1 for the left button and 1 for the
            // right.
            _school_info.ThingInfo.GetThing(id).Args["handle"] = handle;
            Finish();
        }
    }
}
