/*
 * Announces an exam and its school year, then opens the score panel. The event finishes only when
 * that panel calls back.
 */
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class ExamineHandler : CommonHandler
    {
        protected ScoreControl _score_control;

        public ExamineHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject score_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["Examine"];
            _score_control = score_panel.GetComponent<ScoreControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int type = !info._args.ContainsKey("id") ? 0 : int.Parse(info._args["id"].ToString());
            var test = ConfManager.Instance.StudentTests[type];
            int year;
            int last_year;

            // A year_flag of 1 spans the current year and the next, e.g. current year 5 gives 5
            // and 6. Any other value spans the previous year and the current one, giving 4 and 5.
            if (test.year_flag == 1)
            {
                year = _school_info.TimeManager.CurrentYear;
                last_year = year + 1;
            }
            else
            {
                last_year = _school_info.TimeManager.CurrentYear;
                year = last_year - 1;
            }

            _popup_control.SetTitle(test.name);
            _popup_control.SetContent(string.Format(test.desc, year, last_year));
            _popup_control.SetButton(PopupButton.Middle, test.middle, OnClick);
        }

        protected override void OnClick()
        {
            // Finish is deferred to Callback, so the event stays active while scores are shown.
            _score_control.Show(false, Callback);
        }

        protected void Callback()
        {
            Finish();
        }
    }
}
