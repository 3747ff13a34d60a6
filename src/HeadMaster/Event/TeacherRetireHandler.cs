/*
 * Reports this year's teacher retirements and applies them when the popup closes. The message
 * shows the retiring "count" from the event, and the RetireLCount results for the two teacher
 * levels named by TeacherSLevel and TeacherALevel. Both the middle button and the close action run
 * OnClick, which calls RetireHandle and then Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class TeacherRetireHandler : CommonHandler
    {
        public TeacherRetireHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["TeacherRetire"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int slevel = ConfManager.Instance.SchoolParams["TeacherSLevel"];
            int alevel = ConfManager.Instance.SchoolParams["TeacherALevel"];
            // A missing "count" shows 0.
            int count = info._args.ContainsKey("count") ? int.Parse(info._args["count"].ToString()) : 0;
            int slcount = _school_info.TeacherInfo.RetireLCount(slevel);
            int alcount = _school_info.TeacherInfo.RetireLCount(alevel);

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count, ConfManager.Instance.TeacherLevels[slevel].name, slcount, ConfManager.Instance.TeacherLevels[alevel].name, alcount));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            // The retirements are applied only here, so the counts shown in OnHandle are read
            // before any teacher is removed.
            _school_info.TeacherInfo.RetireHandle();
            Finish();
        }
    }
}
