/*
 * Announces that the school rose to a new level, naming the new level's organ, the school and the
 * new level name. The levels are read from the event arguments.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 层级提升事件处理类
    /// </summary>
    public class LevelUpHandler : CommonHandler
    {
        public LevelUpHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["LevelUp"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // Each level is parsed from the argument's string form, with 0 used when the key is
            // missing; a non-numeric value makes int.Parse throw.
            int pre_level = info._args.ContainsKey("old_level") ? int.Parse(info._args["old_level"].ToString()) : 0;
            int level = info._args.ContainsKey("new_level") ? int.Parse(info._args["new_level"].ToString()) : 0;

            SchoolLevel pre_school_level = ConfManager.Instance.SchoolLevels[pre_level];
            SchoolLevel school_level = ConfManager.Instance.SchoolLevels[level];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, school_level.organ, _school_info.Name, school_level.name));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
    }
}
