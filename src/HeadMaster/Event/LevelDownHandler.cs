/*
 * Announces that the school dropped a level, naming the old level's organ, the school, the old
 * level and the new level. The levels come from the event arguments.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 层级降低事件处理类
    /// </summary>
    public class LevelDownHandler : CommonHandler
    {
        public LevelDownHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["LevelDown"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // Levels arrive as objects and are parsed from their string form. A missing key falls
            // back to level 0, and a non-numeric value makes int.Parse throw.
            int pre_level = info._args.ContainsKey("old_level") ? int.Parse(info._args["old_level"].ToString()) : 0;
            int level = info._args.ContainsKey("new_level") ? int.Parse(info._args["new_level"].ToString()) : 0;

            SchoolLevel pre_school_level = ConfManager.Instance.SchoolLevels[pre_level];
            SchoolLevel school_level = ConfManager.Instance.SchoolLevels[level];
            
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_school_level.organ, _school_info.Name, pre_school_level.name, school_level.name));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
    }
}
