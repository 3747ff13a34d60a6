/*
 * Shows a student anecdote whose id comes from the event arguments. On the middle button, it
 * records that story, runs the student story handling and recalculates prestige before finishing.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{    
    /// <summary>
    /// 学生趣闻出现事件处理类
    /// </summary>
    public class StoryAppearHandler : CommonHandler
    {
        public StoryAppearHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["StoryAppear"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int id = info._args.ContainsKey("id") ? int.Parse(info._args["id"].ToString()) : 0;
            StudentStory student_story = ConfManager.Instance.StudentStorys[id];
            
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, student_story.name));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // The id is taken from the stored event again, defaulting to 0 when absent. The story
            // is added before StoryHandle and CalcPrestige so both see it.
            int id = _event_info._args.ContainsKey("id") ? int.Parse(_event_info._args["id"].ToString()) : 0;
            _school_info.StudentInfo.StoryData.AddStory(id);
            _school_info.StudentInfo.StoryHandle();
            _school_info.CalcPrestige();

            Finish();
        }
    }
}
