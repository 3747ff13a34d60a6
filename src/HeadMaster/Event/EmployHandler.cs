/*
 * Popups for the four teacher hiring channels. Each channel has start, stop and work handlers that
 * differ only in popup key, and the work handlers also in the EmployType they report. Start popups
 * use the base layout, and stop popups add a 5-second auto close. The work popup describes a
 * candidate from the event arguments, can open the teacher status panel, and on signing pays, adds
 * one teacher or a batch, and records the hire with TeacherInfo before finishing.
 */
using UnityEngine;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 招聘开始通知，使用基类的标题、内容和中间按钮
    /// </summary>
    public class IntiEmployStartHandler : CommonHandler
    {
        public IntiEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["IntiEmployStart"];
        }
    }

    public class HeadEmployStartHandler : CommonHandler
    {
        public HeadEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HeadEmployStart"];
        }
    }

    public class SelfEmployStartHandler : CommonHandler
    {
        public SelfEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SelfEmployStart"];
        }
    }

    public class TrainEmployStartHandler : CommonHandler
    {
        public TrainEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["TrainEmployStart"];
        }
    }

    /// <summary>
    /// 招聘结束通知，5秒后自动关闭
    /// </summary>
    public class EmployStopHandler : CommonHandler
    {
        /// <summary>
        /// key selects the popup message, and each stop subclass passes its own channel's key.
        /// </summary>
        public EmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager, string key) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs[key];
        }

        protected override void OnHandle(EventInfo info)
        {
            base.OnHandle(info);
            // The timer calls OnClick, so timing out ends the event the same way as pressing the
            // button.
            _popup_control.SetClose(OnClick, 5);
        }
    }

    public class IntiEmployStopHandler : EmployStopHandler
    {
        public IntiEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager, "IntiEmployStop")
        {
        }
    }

    public class HeadEmployStopHandler : EmployStopHandler
    {
        public HeadEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager, "HeadEmployStop")
        {
        }
    }

    public class SelfEmployStopHandler : EmployStopHandler
    {
        public SelfEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager, "SelfEmployStop")
        {
        }
    }

    public class TrainEmployStopHandler : EmployStopHandler
    {
        public TrainEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager, "TrainEmployStop")
        {
        }
    }

    /// <summary>
    /// 应聘者来访：左=婉拒，中=查看师资状态（弹窗保留），右=签约
    /// 参数 level、subject、wage，另有 birth（单人）、cost/fee（需付费）、count（培训批量）
    /// 内容占位：{0}等级名 {1}科目名 {2}年龄 {3}工资 {4}签约费 {5}中介费 {6}人数
    /// </summary>
    public class EmployWorkHandler : CommonHandler
    {
        protected TstateControl _tstate_control;
        protected EmployType _employ_type;

        public EmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject tstate_panel, string key, EmployType type) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs[key];
            _tstate_control = tstate_panel.GetComponent<TstateControl>();
            _employ_type = type;
        }

        /// <summary>
        /// Reads from _event_info rather than the info passed to OnHandle, and falls back to value
        /// when the key is absent.
        /// </summary>
        protected int GetArg(string key, int value)
        {
            return _event_info._args.ContainsKey(key) ? int.Parse(_event_info._args[key].ToString()) : value;
        }

        protected override void OnHandle(EventInfo info)
        {
            int level = GetArg("level", 0);
            // Without a birth argument the age shows 0, because the default is the current year.
            // Example: birth 10 with current year 45 gives 35.
            int age = _school_info.TimeManager.CurrentYear - GetArg("birth", _school_info.TimeManager.CurrentYear);

            _popup_control.SetTitle(_popup_msg.title);
            // Every placeholder is supplied on every call, so one format string can use any of
            // them. The defaults are subject 1, count 1 and 0 for the money values.
            _popup_control.SetContent(string.Format(_popup_msg.content,
                ConfManager.Instance.TeacherLevels[level].name,
                ConfManager.Instance.TeachSubjects[GetArg("subject", 1)].name,
                age,
                CommonTool.ValueToCStr(GetArg("wage", 0)),
                CommonTool.ValueToCStr(GetArg("cost", 0)),
                CommonTool.ValueToCStr(GetArg("fee", 0)),
                GetArg("count", 1)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnTstateClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEmployClick);
        }

        protected virtual void OnTstateClick()
        {
            // Opens the panel with no callback and does not finish, so the popup stays up for a
            // decision.
            _tstate_control.Show(null);
        }

        /// <summary>
        /// 先付签约费和中介费，钱不够则提示并保留弹窗；签约后进入冷却
        /// </summary>
        protected virtual void OnEmployClick()
        {
            int level = GetArg("level", 0);
            int subject = GetArg("subject", 1);
            int pay = GetArg("cost", 0) + GetArg("fee", 0);
            // Free offers skip the money check. On a shortfall DecreaseMoney takes nothing and the
            // popup stays open. Example: cost 3000 plus fee 500 with 3200 money shows the prompt.
            if (pay > 0 && !_school_info.DecreaseMoney(pay))
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            // The presence of count, not its value, selects the batch path. A single hire uses
            // birth, which defaults to this year.
            if (_event_info._args.ContainsKey("count"))
            {
                _school_info.TeacherInfo.AppendTeachers(level, subject, GetArg("count", 1));
            }
            else
            {
                _school_info.TeacherInfo.AppendTeacher(level, subject, GetArg("birth", _school_info.TimeManager.CurrentYear));
            }
            // Reached only after payment and hiring succeed; declining or running short of money
            // never records the hire.
            _school_info.TeacherInfo.HandleEmploy((int)_employ_type);
            Finish();
        }
    }

    /// <summary>
    /// Each work subclass binds one channel's popup key and EmployType.
    /// </summary>
    public class IntiEmployWorkHandler : EmployWorkHandler
    {
        public IntiEmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject tstate_panel) : base(panel, school, manager, tstate_panel, "IntiEmployWork", EmployType.Inti)
        {
        }
    }

    public class HeadEmployWorkHandler : EmployWorkHandler
    {
        public HeadEmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject tstate_panel) : base(panel, school, manager, tstate_panel, "HeadEmployWork", EmployType.Head)
        {
        }
    }

    public class SelfEmployWorkHandler : EmployWorkHandler
    {
        public SelfEmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject tstate_panel) : base(panel, school, manager, tstate_panel, "SelfEmployWork", EmployType.Self)
        {
        }
    }

    public class TrainEmployWorkHandler : EmployWorkHandler
    {
        public TrainEmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject tstate_panel) : base(panel, school, manager, tstate_panel, "TrainEmployWork", EmployType.Train)
        {
        }
    }
}
