/*
 * Announces exam scores for the past and current year. The middle button opens the score panel,
 * which receives Finish as its callback so the event ends when that panel is done.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考成绩通知事件处理类
    /// </summary>
    public class HighTestScoreHandler : CommonHandler
    {
        protected ScoreControl _score_control;

        public HighTestScoreHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject score_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestScore"];
            _score_control = score_panel.GetComponent<ScoreControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // Finish is handed to the score panel rather than called here, so the event stays open
            // while the panel is shown.
            _score_control.Show(true, Finish);
        }
    }
}
